// Stand-in for Unity's UnityEngine.SceneManagement.Scene and LoadSceneMode: an index and a name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex, string name)
        {
            this.buildIndex = buildIndex;
            this.name = name;
        }

        public int buildIndex { get; }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}
