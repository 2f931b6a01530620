// Stand-in for Unity's UnityEngine.Animator: parameters recorded as plain values; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized]
        private readonly Dictionary<string, bool> triggers = new Dictionary<string, bool>();

        public void SetTrigger(string name) { triggers[name] = true; }

        public bool GetBool(string name)
        {
            bool value;
            return triggers.TryGetValue(name, out value) && value;
        }

        // Back to the default state: parameters cleared.
        public void Rebind() { triggers.Clear(); }
    }
}
