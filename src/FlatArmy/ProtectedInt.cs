/*
 * Int holder that stores its value XORed with ServerSettings.secretKey and undoes the XOR on read.
 * The round trip is exact for any int while the key stays the same. Implicit conversions both ways
 * let it replace an int field, and a null instance converts to 0.
 */
using System.Xml.Serialization;

namespace DalriVex.FlatArmy
{
    public class ProtectedInt
    {
        private int raw;

        public ProtectedInt() : this(0) { }

        public ProtectedInt(int v)
        {
            Value = v;
        }

        public int Value
        {
            get
            {
                return raw ^ ServerSettings.secretKey;
            }
            set
            {
                raw = value ^ ServerSettings.secretKey;
            }
        }

        public static implicit operator int(ProtectedInt d)
        {
            if (d == null) return 0;
            return d.Value;
        }

        public static implicit operator ProtectedInt(int v)
        {
            return new ProtectedInt(v);
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
