// Stand-in for SimpleJSON's JSONNull: a JSON null, == null.
using System.Text;

namespace DalriVex.Center.SimpleJSON
{
    public class JSONNull : JSONNode
    {
        public JSONNull()
        {
        }

        public override string Value
        {
            get { return "null"; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
