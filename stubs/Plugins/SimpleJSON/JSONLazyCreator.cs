// Stand-in for SimpleJSON's missing-key node: reads as null, and assigning a key through it creates the object.
using System.Text;

namespace DalriVex.Center.SimpleJSON
{
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONObject created;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        /// <summary>
        /// Only key assignment creates the entry; SimpleJSON's creator also does for index and
        /// value assignment.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return created != null ? created[aKey] : base[aKey]; }
            set
            {
                if (created == null)
                {
                    created = new JSONObject();
                    if (parent != null)
                    {
                        parent[key] = created;
                    }
                }
                created[aKey] = value;
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
