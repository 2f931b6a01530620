/*
 * Float holder that keeps its value only as a fixed-point long. The setter scales the value by
 * 100000 and XORs it with ServerSettings.secretKey; the getter undoes both steps. Precision is
 * five decimals, truncated toward zero, so 1.234567 stores 123456 and reads back about 1.23456.
 * Implicit conversions let it replace a float, and null converts to 0.
 */
using System.Xml.Serialization;

namespace DalriVex.FlatArmy
{
    public class ProtectedFloat
    {
        private long raw;

        public ProtectedFloat() : this(0)
        {
        }

        public ProtectedFloat(float v)
        {
            Value = v;
        }

        public float Value
        {
            get { return (float)(raw ^ ServerSettings.secretKey) / 100000; }

            set { raw = (long)(value * 100000) ^ ServerSettings.secretKey; }
        }

        public static implicit operator float(ProtectedFloat d)
        {
            if (d == null) return 0;
            return d.Value;
        }

        public static implicit operator ProtectedFloat(float v)
        {
            return new ProtectedFloat(v);
        }

        public static implicit operator ProtectedFloat(int v)
        {
            return new ProtectedFloat(v);
        }

        public override string ToString()
        {
            // Always prints eight decimals, even though only five are kept.
            return Value.ToString("0.00000000");
        }

        internal string ToString(string v)
        {
            return Value.ToString(v);
        }
    }
}
