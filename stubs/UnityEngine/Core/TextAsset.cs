// Stand-in for Unity's UnityEngine.TextAsset: the bytes of a text file under Resources/.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
        {
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes { get { return (byte[])data.Clone(); } }

        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

        public override string ToString() { return text; }
    }
}
