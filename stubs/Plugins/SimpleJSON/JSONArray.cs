// Stand-in for SimpleJSON's JSONArray.
using System.Collections.Generic;
using System.Text;

namespace DalriVex.Center.SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // A key set on an out-of-range entry is lost; SimpleJSON appends an object holding it.
            get { return index >= 0 && index < list.Count ? list[index] : base[index]; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return list; }
        }

        public void Add(JSONNode item)
        {
            list.Add(item ?? new JSONNull());
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
