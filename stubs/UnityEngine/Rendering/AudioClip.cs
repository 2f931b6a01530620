// Stand-in for Unity's UnityEngine.AudioClip: a plain asset with a length; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
