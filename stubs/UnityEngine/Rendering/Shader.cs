// Stand-in for Unity's UnityEngine.Shader: a named asset that every device supports; globals go nowhere.
namespace UnityEngine
{
    public class Shader : Object
    {

        public bool isSupported { get { return true; } }

        public static Shader Find(string name) { return new Shader { name = name }; }

        public static void SetGlobalVector(string name, Vector4 value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
    }
}
