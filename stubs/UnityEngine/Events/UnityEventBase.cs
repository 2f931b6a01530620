// Stand-in for Unity's UnityEngine.Events.UnityEventBase: a plain list of listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        protected void Add(Delegate listener)
        {
            if (listener != null)
            {
                listeners.Add(listener);
            }
        }

        protected void Remove(Delegate listener)
        {
            // Removes every registration of the listener, the way Unity does.
            listeners.RemoveAll(o => o.Equals(listener));
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }
    }
}
