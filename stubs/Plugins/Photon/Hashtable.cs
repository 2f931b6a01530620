// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: a Dictionary<object, object> whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity)
            : base(capacity)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        // Custom properties: the string keys of props are copied in, and a null value removes its key.
        internal void MergeStringKeys(Hashtable props)
        {
            if (props == null)
            {
                return;
            }
            foreach (var entry in props)
            {
                if (!(entry.Key is string))
                {
                    continue;
                }
                if (entry.Value == null)
                {
                    Remove(entry.Key);
                }
                else
                {
                    base[entry.Key] = entry.Value;
                }
            }
        }

        internal Hashtable Copy()
        {
            var copy = new Hashtable(Count);
            foreach (var entry in this)
            {
                copy.Add(entry.Key, entry.Value);
            }
            return copy;
        }
    }
}
