namespace DalriVex.FSM
{
    /// <summary>
    /// Arguments for event when key in ZData is been changed.
    /// </summary>
    public class ZDataEventArgs : ZEventArgs
    {
        /// <summary>
        /// Arguments for ZData key changed event.
        /// </summary>
        /// <param name="sender">ZData</param>
        /// <param name="key">Name of the changed key</param>
        /// <param name="value">Value that is stored in key</param>
        /// <param name="before">Value of key before changes</param>
        /// <param name="eventName"></param>
        public ZDataEventArgs(ZData sender, string key, object value, object before, string eventName) : base(eventName, sender, key, value, before)
        {
        }

        /// <summary>
        /// Arguments for ZData key changed event.
        /// </summary>
        /// <param name="sender">ZData</param>
        /// <param name="key">Name of the changed key</param>
        /// <param name="value">Value that is stored in key</param>
        /// <param name="before">Value of key before changes</param>
        public ZDataEventArgs(ZData sender, string key, object value, object before) : base("change." + key, sender, key, value, before)
        {
        }

        /// <summary>
        /// ZData sender
        /// </summary>
        public ZData Data
        {
            // The cast throws if Sender is not a ZData.
            get { return (ZData)Sender; }
        }

        /// <summary>
        /// Event key name when value was changed
        /// </summary>
        public string Key
        {
            // Args hold key, value and before in the order passed to the base, and these getters
            // depend on it. Without an explicit name the event is "change." plus the key, e.g.
            // "change.hp".
            get { return (string)Args[0]; }
        }

        /// <summary>
        /// Value of "Key" after was changed
        /// </summary>
        public object Value
        {
            get { return Args[1]; }
        }

        /// <summary>
        /// Vale of "Key" before was changed
        /// </summary>
        public object Before
        {
            get { return Args[2]; }
        }

        /// <summary>
        /// Strong typed version of 'Value'.
        /// </summary>
        /// <typeparam name="T">Type of argument 'Value'</typeparam>
        /// <returns>Value</returns>
        public T GetValue<T>()
        {
            // This is a direct cast. A mismatched type throws InvalidCastException, and a null
            // Value throws when T is a value type.
            return (T)Value;
        }

        /// <summary>
        /// Strong typed version of 'Before'.
        /// </summary>
        /// <typeparam name="T">Type of arguments 'Before'</typeparam>
        /// <returns>Before</returns>
        public T GetBefore<T>()
        {
            return (T)Before;
        }
    }
}
