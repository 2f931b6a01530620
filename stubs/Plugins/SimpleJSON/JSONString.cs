// Stand-in for SimpleJSON's JSONString.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace DalriVex.Center.SimpleJSON
{
    public class JSONString : JSONNode
    {
        private readonly string value;

        public JSONString(string value)
        {
            this.value = value ?? string.Empty;
        }

        public override string Value
        {
            get { return value; }
        }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString()).Append('"');
        }

        internal override void WriteTo(StringBuilder sb)
        {
            Quote(sb, value);
        }
    }
}
