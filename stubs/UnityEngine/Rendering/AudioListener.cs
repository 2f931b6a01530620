// Stand-in for Unity's UnityEngine.AudioListener: the global volume as a plain value; nothing is heard.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
