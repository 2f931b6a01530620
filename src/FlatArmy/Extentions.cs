/*
 * Extension helpers for Unity code, covering several areas: cloning components and prefabs with
 * reset local position and scale, bit-flag tests and updates on PerkTypeEnum through long, small
 * Transform, string, Vector2 and CanvasGroup utilities, and XML readers. Most XmlNode readers come
 * in pairs. The strict one throws KeyNotFoundException naming the key and the node's markup. The
 * defaulted one returns the default when the attribute is absent and otherwise calls the strict
 * one.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public static class Extentions
	{
		/// <summary> клонирует компонент T относительно его родителя </summary>
		public static T Clone<T>(this T origin, bool setAcitve = true) where T : Component
		{
			// The clone goes under the original's parent, then its local position is reset to zero
			// and its scale to one, whatever the original's values were.
			var result = GameObject.Instantiate(origin, origin.transform.parent);
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = Vector3.one;
			result.gameObject.SetActive(setAcitve);
			return result;
		}

		/// <summary> клонирует дочерний компонент T относительно указанного родителя </summary>
		public static T CloneChild<T>(this T origin, Transform parent, bool setAcitve = true) where T : Component
		{
			var result = GameObject.Instantiate(origin, parent);
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = Vector3.one;
			result.gameObject.SetActive(setAcitve);
			return result;
		}

		/// <summary> клонирует префаб</summary>
		public static GameObject ClonePrefab(this GameObject prefab, bool setAcitve = true)
		{
			var result = GameObject.Instantiate(prefab, prefab.transform.parent);
			result.transform.localPosition = Vector3.zero;
			result.transform.localScale = Vector3.one;
			result.SetActive(setAcitve);
			return result;
		}

		/// <summary>
		/// Both PerkTypeEnum helpers widen the value to long and reuse the long overloads below.
		/// </summary>
		public static bool HasFlag(this PerkTypeEnum source, PerkTypeEnum flag)
		{
			return ((long)source).HasFlag((long)flag);
		}

		public static PerkTypeEnum SetFlag(this PerkTypeEnum source, PerkTypeEnum flag, bool value)
		{
			return (PerkTypeEnum)((long)source).SetFlag((long)flag, value);
		}

		public static bool HasFlag(this long source, long flag)
		{
			// True only when every bit of flag is set in source, so a zero flag always gives true.
			return (source & flag) == flag;
		}

		public static long SetFlag(this long source, long flag, bool value)
		{
			// Setting the bits first and then toggling them clears them when value is false:
			// source 5 (101) with flag 4 (100) becomes 101, then 001, which is 1.
			source |= flag;
			if (!value)
			{
				source ^= flag;
			}
			return source;
		}

		public static void SetParentClear(this Transform transform, Transform parent)
		{
			transform.SetParent(parent);
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
		}

		public static List<Transform> GetChilds(this Transform parent)
		{
			var result = new List<Transform>();
			// Collects only direct children, in sibling order.
			for (int i = 0; i < parent.childCount; i++) result.Add(parent.GetChild(i));
			return result;
		}

		/// <summary> Обрезка под указанный размер </summary>
		public static string Truncate(this string value, int maxLength)
		{
			if (string.IsNullOrEmpty(value)) return value;
			// A negative maxLength makes Substring throw ArgumentOutOfRangeException for a
			// non-empty value.
			return value.Length <= maxLength ? value : value.Substring(0, maxLength);
		}

		/// <summary> близок ли вектор к нулю</summary>
		public static bool IsZero(this Vector2 vector)
		{
			// A squared length under 0.01 means a length under 0.1, with no square root needed.
			return vector.sqrMagnitude < 0.01f;
		}

		/// <summary> смена состояния CanvasGroup (alpha, Interactable, raycast) </summary>
		public static void ChangeState(this CanvasGroup group, bool state)
		{
			// With false, alpha 0 plus no interaction and no raycast blocking means the group
			// neither shows nor catches clicks.
			group.alpha = state ? 1 : 0;
			group.interactable = state;
			group.blocksRaycasts = state;
		}

		public static Byte[] ToByteArray(this XElement xml)
		{
			// OmitXmlDeclaration below keeps this declaration out of the written bytes.
			var doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xml);
			using (var stream = new MemoryStream())
			{
				var settings = new XmlWriterSettings
				{
					Encoding = System.Text.Encoding.UTF8,
					OmitXmlDeclaration = true
				};
				using (var writer = XmlWriter.Create(stream, settings))
				{
					doc.Save(writer);
				}
				// ToArray is read after the writer is disposed, which flushes its buffered output
				// into the stream.
				return stream.ToArray();
			}
		}

		public static string GetAttrStr(this XmlNode node, string key)
		{
			if (node.Attributes[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return node.Attributes[key].Value;
		}

		public static string GetAttrStr(this XmlNode node, string key, string def)
		{
			if (node.Attributes[key] == null) return def;
			return node.GetAttrStr(key);
		}

		public static Int32 GetAttrInt(this XmlNode node, string key)
		{
			if (node.Attributes[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			// Int32.Parse uses the current culture, while the float readers use InvariantCulture
			// so "1.5" parses the same on every locale.
			return Int32.Parse(node.Attributes[key].Value);
		}

		public static Int32 GetAttrInt(this XmlNode node, string key, int def)
		{
			if (node.Attributes[key] == null) return def;
			return node.GetAttrInt(key);
		}

		public static long GetAttrLong(this XmlNode node, string key)
		{
			if (node.Attributes[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return Int64.Parse(node.Attributes[key].Value);
		}

		public static long GetAttrLong(this XmlNode node, string key, long def)
		{
			if (node.Attributes[key] == null) return def;
			return node.GetAttrLong(key);
		}

		public static float GetAttrFloat(this XmlNode node, string key)
		{
			if (node.Attributes[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return float.Parse(node.Attributes[key].Value, CultureInfo.InvariantCulture);
		}

		public static float GetAttrFloat(this XmlNode node, string key, float def)
		{
			if (node.Attributes[key] == null) return def;
			return node.GetAttrFloat(key);
		}

		public static bool GetAttrBool(this XmlNode node, string key, bool def)
		{
			if (node.Attributes[key] == null) return def;
			// The strict overload uses bool.Parse, which takes "true" or "false" in any case with
			// surrounding whitespace; "1" throws FormatException.
			return node.GetAttrBool(key);
		}

		public static bool GetAttrBool(this XmlNode node, string key)
		{
			if (node.Attributes[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return bool.Parse(node.Attributes[key].Value);
		}

		public static Int32 GetChildInt(this XmlNode node, string key)
		{
			// node[key] picks the first child element with that name, and its whole InnerText is
			// parsed.
			if (node[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return Int32.Parse(node[key].InnerText);
		}

		public static string GetChildStr(this XmlNode node, string key)
		{
			if (node[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return node[key].InnerText;
		}

		public static string TryGetChildStr(this XmlNode node, string key, string def = "")
		{
			if (node[key] == null) return def;
			return node[key].InnerText;
		}

		public static float GetChildFloat(this XmlNode node, string key)
		{
			if (node[key] == null) throw new KeyNotFoundException(string.Format("Key `{0}` not found in XmlNode: {1}", key, node.OuterXml));
			return float.Parse(node[key].InnerText, CultureInfo.InvariantCulture);
		}

		public static float TryGetChildFloat(this XmlNode node, string key)
		{
			// A missing child gives 0, but text that is not a number still throws FormatException.
			if (node[key] == null) return 0;
			return float.Parse(node[key].InnerText, CultureInfo.InvariantCulture);
		}
	}
}
