/*
 * Provides extension helpers and three value holders. The enum helpers cast BodyEffectEnum and
 * DamageTypeFlagEnum to long and reuse the long HasFlag and SetFlag bit routines. The XML readers
 * read attributes or named child elements of an XmlNode and parse them. Overloads without a
 * default throw KeyNotFoundException for a missing key, while the default overloads check for
 * absence first and otherwise call the throwing one. ProtectedDouble, ProtectedFloat and
 * ProtectedInt keep a number only as its XOR with ServerSettings.secretKey, scaling the floating
 * kinds to a fixed-point long first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography;
using Facebook.Unity;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2 {
    public static class LibExtentions {
        /////////////////// Enum related ///////////////////
        public static bool HasFlag(this BodyEffectEnum source, BodyEffectEnum flag) {
            // Widening to long lets every flag enum share the one bit test below.
            return LibExtentions.HasFlag((long)source, (long)flag);
        }

        public static bool HasFlag(this DamageTypeFlagEnum source, DamageTypeFlagEnum flag) {
            return LibExtentions.HasFlag((long)source, (long)flag);
        }

        /// <summary>
        /// Returns a new value, so the caller must assign the result back.
        /// </summary>
        public static BodyEffectEnum SetFlag(this BodyEffectEnum source, BodyEffectEnum flag, bool value) {
            return (BodyEffectEnum)LibExtentions.SetFlag((long)source, (long)flag, value);
        }

        /// <summary>
        /// Turns a single damage kind into its flag form so it can be tested with HasFlag against a
        /// set of DamageTypeFlagEnum bits.
        /// </summary>
        public static DamageTypeFlagEnum ToDamageTypeFlagEnum(this DamageTypeEnum source) {
            DamageTypeFlagEnum flag = DamageTypeFlagEnum.Unknown;
            switch(source) {
            case DamageTypeEnum.Rifle      : flag = DamageTypeFlagEnum.Rifle; break;
            case DamageTypeEnum.Shotgun    : flag = DamageTypeFlagEnum.Shotgun; break;
            case DamageTypeEnum.Sniper     : flag = DamageTypeFlagEnum.Sniper; break;
            case DamageTypeEnum.Launcher   : flag = DamageTypeFlagEnum.Launcher; break;
            }
            // Any kind without a case here maps to Unknown.
            return flag;
        }


        /////////////////// Flag extension /////////////////
        public static bool HasFlag(this long source, long flag) {
            // True only when every bit of flag is set, so a multi-bit flag needs all of its bits
            // and a flag of 0 always yields true; for example, 0b0110 has 0b0010 but not 0b0011.
            return (source & flag) == flag;
        }

        public static long SetFlag(this long source, long flag, bool value) {
            // Setting the bits first makes the XOR below clear exactly those bits, whatever their
            // previous state; for example, source 0b0101, flag 0b0011, value false gives 0b0111
            // and then 0b0100.
            source |= flag;
            if(!value)
                source ^= flag;
            return source;
        }


        /////////////////// Unity extension ////////////////
        public static string GetPath(this Transform current) {
            // Recursion ends at the root, so a child "Gun" under root "Player" yields
            // "/Player/Gun".
            if(current.parent == null)
                return "/" + current.name;
            return current.parent.GetPath() + "/" + current.name;
        }


        /////////////////// Xml extension //////////////////
        public static byte[] ToByteArray(this XElement xml) {
            // The declaration is attached here, but the encoding written into it comes from the
            // writer passed to Save.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),xml);
            byte[] data;
            // A plain StringWriter reports UTF-16, which would make the saved declaration say
            // utf-16 while the bytes below are UTF-8.
            using (Utf8StringWriter sw = new Utf8StringWriter()) {
                doc.Save(sw);
                // Encoding.UTF8.GetBytes emits no byte-order mark, so the array starts directly
                // with the declaration text.
                data = System.Text.Encoding.UTF8.GetBytes(sw.ToString());
            }
            return data;
        }

        /// StringWriter with UTF8 encoding, to avoid UTF16 by default of StringWriter
        public class Utf8StringWriter : StringWriter {
            public override Encoding Encoding {
                get { return Encoding.UTF8; }
            }
        }


        public static string GetAttrStr(this XmlNode node, string key) {
            if (node.Attributes[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            return node.Attributes[key].Value;
        }
        public static string GetAttrStr(this XmlNode node, string key, string def) {
            if (node.Attributes[key] == null) {
                return def;
            }
            // Absence is already ruled out here, so the throwing overload only parses.
            return node.GetAttrStr(key);
        }


        public static int GetAttrInt(this XmlNode node, string key) {
            if (node.Attributes[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            // A present but non-numeric or out-of-range attribute still throws from int.Parse,
            // even when called through the default overload.
            return int.Parse(node.Attributes[key].Value);
        }
        public static int GetAttrInt(this XmlNode node, string key, int def) {
            if (node.Attributes[key] == null) {
                return def;
            }
            return node.GetAttrInt(key);
        }


        public static long GetAttrLong(this XmlNode node, string key) {
            if (node.Attributes[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            return long.Parse(node.Attributes[key].Value);
        }
        public static long GetAttrLong(this XmlNode node, string key, long def) {
            if (node.Attributes[key] == null) {
                return def;
            }
            return node.GetAttrLong(key);
        }


        public static float GetAttrFloat(this XmlNode node, string key) {
            if (node.Attributes[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            // float.Parse uses the current culture, so the decimal separator in the XML must match
            // it.
            return float.Parse(node.Attributes[key].Value);
        }
        public static float GetAttrFloat(this XmlNode node, string key, float def) {
            if (node.Attributes[key] == null) {
                return def;
            }
            return node.GetAttrFloat(key);
        }


        public static bool GetAttrBool(this XmlNode node, string key, bool def) {
            if (node.Attributes[key] == null) {
                return def;
            }
            // The default is used only when the attribute is missing; a value such as "yes" still
            // makes bool.Parse throw.
            return node.GetAttrBool(key);
        }
        public static bool GetAttrBool(this XmlNode node, string key) {
            if (node.Attributes[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            return bool.Parse(node.Attributes[key].Value);
        }


        public static int GetChildInt(this XmlNode node, string key) {
            // The XmlNode indexer finds the first child element with this name, not an attribute.
            if (node[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            return int.Parse(node[key].InnerText);
        }

        public static string GetChildStr(this XmlNode node, string key) {
            if (node[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            return node[key].InnerText;
        }

        /// <summary>
        /// An empty string is returned for a missing child unless the caller passes another
        /// default.
        /// </summary>
        public static string TryGetChildStr(this XmlNode node, string key, string def = "") {
            if (node[key] == null) {
                return def;
            }
            return node[key].InnerText;
        }

        public static float GetChildFloat(this XmlNode node, string key) {
            if (node[key] == null) {
                throw new KeyNotFoundException(String.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
            }
            return float.Parse(node[key].InnerText);
        }


        /// <summary>
        /// Missing child reads as false, but a present child that is not "true" or "false" still
        /// throws.
        /// </summary>
        public static bool TryGetChildBool(this XmlNode node, string key) {
            if (node[key] == null) {
                return false;
            }
            return bool.Parse(node[key].InnerText);
        }

        public static float TryGetChildFloat(this XmlNode node, string key) {
            if (node[key] == null) {
                // Missing child reads as 0, which cannot be told apart from an explicit 0.
                return 0;
            }
            return float.Parse(node[key].InnerText);
        }
    }


    /// <summary>
    /// Stores the double as a fixed-point long with twelve decimal places, XORed with the key.
    /// </summary>
    public class ProtectedDouble {
        private long raw = 0;
        /// <summary>
        /// Scale factor: 1.5 is kept as 1500000000000 before the XOR; long's range limits values to
        /// about ±9.2 million.
        /// </summary>
        private double delta = 1e12;
        public ProtectedDouble() : this(0) {}
        public ProtectedDouble(double v) {
            Value = v;
        }
        public double Value {
                // XOR with the same key undoes the one applied in the setter, so the read is
                // correct only while secretKey is unchanged since the write.
                get { return (raw ^ ServerSettings.secretKey) / delta; }
                // The cast truncates toward zero, dropping digits past the twelfth decimal place.
                set { raw = ((long)(value * delta)) ^ ServerSettings.secretKey; }
            }

        public static implicit operator double(ProtectedDouble d) {
            // A null holder converts to 0 instead of throwing.
            if (d == null) return 0;
            return d.Value;
        }

        public static implicit operator ProtectedDouble(float v) {
            return new ProtectedDouble(v);
        }

        public static implicit operator ProtectedDouble(double v) {
            return new ProtectedDouble(v);
        }

        public static implicit operator ProtectedDouble(int v) {
            return new ProtectedDouble(v);
        }

        internal string ToString(string v) {
            return Value.ToString(v);
        }

        public override string ToString() {
            return Value.ToString("0.00000000");
        }

    }

    /// <summary>
    /// Same scheme as ProtectedDouble but with five decimal places held in a float-scaled long.
    /// </summary>
    public class ProtectedFloat {
        private long raw = 0;
        /// <summary>
        /// 3.14159 becomes 314159 before the XOR; the product is a float, so large values lose
        /// digits before the cast.
        /// </summary>
        private float delta = 100000;
        public ProtectedFloat() : this(0) {}
        public ProtectedFloat(float v) {
            Value = v;
        }
        public float Value {
                // The long is divided by a float, so the result has float precision.
                get { return (raw ^ ServerSettings.secretKey) / delta; }
                set { raw = ((long)(value * delta)) ^ ServerSettings.secretKey; }
            }

        public static implicit operator float(ProtectedFloat d) {
            if (d == null) return 0;
            return d.Value;
        }

        public static implicit operator ProtectedFloat(float v) {
            return new ProtectedFloat(v);
        }

        public static implicit operator ProtectedFloat(int v) {
            return new ProtectedFloat(v);
        }

        internal string ToString(string v) {
            return Value.ToString(v);
        }

        public override string ToString() {
            // Shows eight decimals although only five survive the scaling.
            return Value.ToString("0.00000000");
        }
    }

    public class ProtectedInt {
        /// <summary>
        /// An int XORed twice with the same key returns exactly, so the whole int range round-trips
        /// without loss.
        /// </summary>
        private int raw = 0;
        public ProtectedInt() : this(0) { }
        public ProtectedInt(int v) {
            Value = v;
        }

        public int Value {
            get { return raw ^ ServerSettings.secretKey; }
            set { raw = value ^ ServerSettings.secretKey; }
        }

        public static implicit operator int(ProtectedInt d) {
            // Like the other holders, null reads as 0.
            if (d == null) return 0;
            return d.Value;
        }

        public static implicit operator ProtectedInt(int v) {
            return new ProtectedInt(v);
        }

        public override string ToString() {
            return Value.ToString();
        }
    }
}
