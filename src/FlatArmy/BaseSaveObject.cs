/*
 * Reflection-based ISerializable base class. GetFields collects every instance field carrying the
 * SaveValue attribute. GetObjectData writes each one under its field name, and the protected
 * deserialization constructor reads them back under the same names. Subclasses add extra values by
 * overriding GetObjectData and reading them in their own constructor through GetValue. An error on
 * a single field is logged as a warning and skipped, so one bad or missing entry leaves only that
 * field at its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class SaveValue : System.Attribute
    {
    }

    [Serializable]
    public class BaseSaveObject : ISerializable, IDeserializationCallback
    {
        public BaseSaveObject()
        {
        }

        protected BaseSaveObject(SerializationInfo info, StreamingContext context)
        {
            var fields = GetFields();

            foreach (var f in fields)
            {
                try
                {
                    var value = info.GetValue(f.Name, f.FieldType);
                    // A null stored value is not written back, so the field keeps whatever its
                    // initializer set.
                    if (value != null)
                    {
                        f.SetValue(this, value);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }

        protected List<FieldInfo> GetFields()
        {
            return this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(o => o.GetCustomAttributes(typeof(SaveValue), true).Count() > 0).ToList();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var fields = GetFields();
            foreach (var f in fields)
            {
                try
                {
                    info.AddValue(f.Name, f.GetValue(this));
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }

        public virtual void OnDeserialization(object sender)
        {
        }

        /// <summary>
        /// Returns def instead of throwing when the key is absent or its value cannot be cast to T.
        /// </summary>
        protected static T GetValue<T>(string key, SerializationInfo info, T def = default(T))
        {
            try
            {
                return (T)info.GetValue(key, typeof(T));
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                return def;
            }
        }
    }
}
