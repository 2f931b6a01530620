// Stand-in for Unity's UnityEngine.AndroidJavaObject and AndroidJavaClass: no Java here; calls do nothing and answer default.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // Test record of the static calls made: class name, method, arguments (EngineLoop.Reset clears it).
        public static readonly List<(string className, string method, object[] args)> StaticCalls = new List<(string, string, object[])>();

        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return default(T); }

        public void CallStatic(string methodName, params object[] args) { StaticCalls.Add((className, methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return default(T); }

        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
