// Stand-in for SimpleJSON's JSONBool.
using System.Text;

namespace DalriVex.Center.SimpleJSON
{
    public class JSONBool : JSONNode
    {
        private readonly bool value;

        public JSONBool(bool value)
        {
            this.value = value;
        }

        public override string Value
        {
            get { return value ? "true" : "false"; }
        }

        public override bool AsBool
        {
            get { return value; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }
}
