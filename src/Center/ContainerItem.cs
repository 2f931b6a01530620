/*
 * Wraps one JSON node and reads each field from it on every access instead of caching it. Content
 * writes go into that same node, so callers holding Node see them, while IsLoading is kept on the
 * object only.
 */
using DalriVex.Center.SimpleJSON;

namespace DalriVex.Center
{
    public class ContainerItem
    {
        internal ContainerItem(JSONNode itemNode)
        {
            Node = itemNode;
        }

        internal string Version
        {
            get { return (string)Node["version"]; }
        }

        internal string Name
        {
            get { return (string)Node["filename"]; }
        }

        internal string Etag
        {
            get { return (string)Node["etag"]; }
        }

        internal string Link
        {
            get { return (string)Node["public_link"]; }
        }

        internal JSONNode Node { get; private set; }

        internal bool IsLoading { get; set; }

        public string Content 
        {
            get { return (string)Node["content"]; }
            set { Node["content"] = value; }
        }
    }
}
