using System.Collections.Generic;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Base of the components bound to the data model: events and field changes of Main's ZData
    /// reach their handlers until the component is destroyed.
    /// </summary>
    public class BaseBindableBehaviour : MonoBehaviour
    {
        private readonly List<DZEvent> bound = new List<DZEvent>();

        /// <summary>
        /// Read when used, not cached: Main adds some of these components before it creates Data.
        /// </summary>
        protected ZData Model
        {
            get { return Main.Instance.Data; }
        }

        protected void BindEvent(string eventName, DZEvent handler)
        {
            bound.Add(handler);
            Model.EventManager.AddEvent(eventName, handler);
        }

        protected void BindEvent(string eventName, ActionEvent handler)
        {
            BindEvent(eventName, args => handler());
        }

        protected void BindChangeField(string key, DZEvent handler)
        {
            BindEvent("change." + key, handler);
        }

        protected void BindChangeField(string key, ActionEvent handler)
        {
            BindEvent("change." + key, handler);
        }

        /// <summary>
        /// Unbinds every handler this component bound, so a destroyed component is not called.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (Main.Instance == null || Main.Instance.Data == null)
                return;
            foreach (var handler in bound)
                Model.EventManager.RemoveEvent(handler);
            bound.Clear();
        }
    }
}
