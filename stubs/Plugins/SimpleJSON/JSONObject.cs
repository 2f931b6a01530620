// Stand-in for SimpleJSON's JSONObject: keys keep their insertion order.
using System.Collections.Generic;
using System.Text;

namespace DalriVex.Center.SimpleJSON
{
    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return dict.TryGetValue(key, out node) ? node : new JSONLazyCreator(this, key);
            }
            set { dict[key] = value ?? new JSONNull(); }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return dict.Values; }
        }

        public void Add(string key, JSONNode item)
        {
            this[key] = item;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                JSONString.Quote(sb, pair.Key);
                sb.Append(':');
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }
}
