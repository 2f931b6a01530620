/*
 * Keeps a set of DZEvent listeners for each event name and calls them. AddEvent creates a name's
 * set on first use. Every Invoke overload ends in Invoke(ZEventArgs), which walks a snapshot of
 * the set, logs listener exceptions, and unregisters through RemoveEvent any non-static delegate
 * whose Target is null. RemoveEvent scans every name and drops names whose set is empty. EventTree
 * holds one name's set and a link back to its manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace DalriVex.FSM
{
    // Stores delegates to class's methids that will be called on events
    public class EventManager
    {
        // Key - event name's, Store - collection of listeners
        private System.Collections.Generic.Dictionary<string, EventTree> _events;

        /// <summary>
        /// Storage for delegates and event names.
        /// </summary>
        public EventManager()
        {
            _events = new System.Collections.Generic.Dictionary<string, EventTree>();
        }

        public void Invoke(string eventName)
        {
            Invoke(new ZEventArgs(eventName));
        }

        // Invoke all delegates in collection
        public void Invoke(string eventName, object sender, params object[] args)
        {
            Invoke(new ZEventArgs(eventName, sender, args));
        }

        public void Invoke(ZEventArgs args)
        {
            // Unknown names are ignored, so invoking before any AddEvent does nothing.
            if (!_events.ContainsKey(args.EventName)) return;

            HashSet<DZEvent> listenerSet = _events[args.EventName].Listeners;
            DZEvent[] listeners = new DZEvent[listenerSet.Count];
            // copy listeners to temp array because listeneres collection can be modified while traversing
            listenerSet.CopyTo(listeners);
            if (listeners.Length == 0) return;
            var timer = new System.Diagnostics.Stopwatch();
            timer.Start();

            foreach (DZEvent listener in listeners)
            {
                if (listener != null)
                {
                    if (listener.Method.IsStatic || listener.Target != null)
                    {
                        try
                        {
                            listener.Invoke(args);
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and the loop goes on, so one failing
                            // listener does not stop the rest.
                            UnityEngine.Debug.LogException(ex);
                        }
                    }
                    else
                    {
                        RemoveEvent(listener);
                    }
                    
                }
            }
            // A warning is logged only when the whole dispatch, summed over all listeners, takes
            // more than one second.
            if (timer.ElapsedMilliseconds > 1000L)
            {
                Debug.LogWarningFormat("Invoke {1} took time {0}ms", timer.ElapsedMilliseconds, args.EventName);
            }
            timer.Stop();
        }

        /// <summary>
        /// Add listener for certain event
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="listener"></param>
        public void AddEvent(string eventName, DZEvent listener)
        {
            if (!_events.ContainsKey(eventName))
            {
                _events.Add(eventName, new EventTree(this));
            }
            // Because the set is a HashSet, adding the same delegate twice has no effect, so it
            // runs once per Invoke.
            _events[eventName].Listeners.Add(listener);
        }

        /// <summary>
        /// Remove Listener
        /// </summary>
        /// <param name="listener"></param>
        public void RemoveEvent(DZEvent listener)
        {
            // Iterates a copy because entries of _events are removed inside the loop. The delegate
            // is taken out of every name it was registered under.
            foreach (var e in new Dictionary<string, EventTree>(_events))
            {
                if (e.Value.Listeners.Contains(listener))
                {
                    e.Value.Listeners.Remove(listener);
                }
                // This check runs for every name, not just the one that held the listener, so any
                // name whose set was already empty is dropped too.
                if (e.Value.Listeners.Count == 0)
                {
                    _events.Remove(e.Key);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("[EventManager] Keys={0}", _events.Keys.Count);
        }

        /// <summary>
        /// EventTree - inner class
        /// </summary>
        public class EventTree
        {
            public EventTree(EventManager parent)
            {
                Listeners = new HashSet<DZEvent>();
                Manager = parent;
            }
            public EventManager Manager { get; protected set; }

            public HashSet<DZEvent> Listeners { get; protected set; }

            public void RemoveEvent(DZEvent e)
            {
                // Removes the delegate only from this set; the name stays in the manager even if
                // its set becomes empty.
                Listeners.Remove(e);
            }
        }

    }
}
