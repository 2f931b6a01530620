/*
 * A string-keyed value store in which every write raises a change event through its own
 * EventManager, so listeners added with AddChangeFieldEvent react to updates. Reads never throw
 * for a missing key; they return a default given by the caller, and typed reads convert stored
 * values between number types and enums.
 */
using System;
using System.Collections.Generic;

namespace DalriVex.FSM
{
    /// <summary>
    /// Key-value data model. Each Set raises "change."+key with the key, the value and the value before.
    /// </summary>
    public class ZData
    {
        private readonly Dictionary<string, object> _values;

        public ZData() : this(new Dictionary<string, object>())
        {
        }

        /// <summary>
        /// The dictionary is stored as given, not copied, so changes made to it from outside raise
        /// no change events.
        /// </summary>
        public ZData(Dictionary<string, object> values)
        {
            _values = values;
            EventManager = new EventManager();
        }

        public EventManager EventManager { get; private set; }

        public void Set(string key, object value)
        {
            object before;
            // before is null when the key was absent. The event fires even when the new value
            // equals the old one.
            _values.TryGetValue(key, out before);
            _values[key] = value;
            EventManager.Invoke(new ZDataEventArgs(this, key, value, before));
        }

        public object Get(string key)
        {
            return Get(key, null);
        }

        public object Get(string key, object def)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : def;
        }

        public T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        /// <summary>
        /// Typed read: a stored int reads as an enum, a number as another number type.
        /// </summary>
        public T Get<T>(string key, T def)
        {
            object value;
            // A stored null counts as missing, so the default is returned.
            if (!_values.TryGetValue(key, out value) || value == null)
                return def;
            if (value is T)
                return (T)value;
            // Nullable targets convert to their underlying type: Get<int?> on a stored long 5
            // returns 5, a stored int 2 read as an enum becomes that enum's value 2, and a string
            // "3" read as int becomes 3 through Convert.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)Enum.ToObject(type, value);
            return (T)Convert.ChangeType(value, type);
        }

        public bool GetBool(string key, bool def = false)
        {
            return Get(key, def);
        }

        public int GetInt(string key, int def = 0)
        {
            return Get(key, def);
        }

        public float GetFloat(string key, float def = 0f)
        {
            return Get(key, def);
        }

        public string GetString(string key, string def = null)
        {
            var value = Get(key);
            return value == null ? def : value.ToString();
        }

        public void Inc(string key)
        {
            // A missing key counts as 0, so the first Inc stores 1; every call raises a change
            // event.
            Set(key, GetInt(key) + 1);
        }

        public void Dec(string key)
        {
            Set(key, GetInt(key) - 1);
        }

        public void AddChangeFieldEvent(string key, DZEvent handler)
        {
            EventManager.AddEvent("change." + key, handler);
        }
    }
}
