// Stand-in for Unity's UnityEngine.AnimationState and AnimationBlendMode: a clip's play settings as
// plain values.
namespace UnityEngine
{
    public enum AnimationBlendMode
    {
        Blend,
        Additive
    }

    public class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public float time { get; set; }
        public AnimationBlendMode blendMode { get; set; }
    }
}
