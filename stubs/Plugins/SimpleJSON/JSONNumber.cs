// Stand-in for SimpleJSON's JSONNumber: a double, written with the invariant culture.
using System.Globalization;
using System.Text;

namespace DalriVex.Center.SimpleJSON
{
    public class JSONNumber : JSONNode
    {
        private readonly double value;

        public JSONNumber(double value)
        {
            this.value = value;
        }

        // A float keeps its short form (0.1f is written 0.1, not 0.100000001490116).
        public JSONNumber(float value)
            : this(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
        {
        }

        public JSONNumber(int value)
            : this((double)value)
        {
        }

        public override string Value
        {
            get { return value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public override double AsDouble
        {
            get { return value; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }
}
