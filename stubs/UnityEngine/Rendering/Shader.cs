// Stand-in for Unity's UnityEngine.Shader: a named asset that every device supports; globals are plain values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public bool isSupported { get { return true; } }

        public static Shader Find(string name) { return new Shader { name = name }; }

        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
        public static Vector4 GetGlobalVector(string name) { return Get<Vector4>(name); }
        public static Texture GetGlobalTexture(string name) { return Get<Texture>(name); }

        private static T Get<T>(string name)
        {
            object value;
            return globals.TryGetValue(name, out value) && value is T t ? t : default(T);
        }
    }
}
