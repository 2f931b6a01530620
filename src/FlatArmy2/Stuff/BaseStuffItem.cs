using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
    /// <summary>
    /// Base of every table row: each property marked with DataName is filled from the cell under
    /// that header. The row dictionary holds the headers lower-cased (BaseReceiver.ReadToDict).
    /// </summary>
    public abstract class BaseStuffItem
    {
        [AttributeUsage(AttributeTargets.Property)]
        public class DataNameAttribute : Attribute
        {
            public DataNameAttribute(string header)
            {
                Header = header;
            }

            public string Header { get; private set; }
        }

        public BaseStuffItem()
        {
        }

        /// <summary>
        /// A missing or empty cell keeps the property's default; a cell that does not convert is
        /// logged and keeps it too. Numbers are read in the invariant culture, enum names ignore
        /// case.
        /// </summary>
        public virtual void ReadDictionary(Dictionary<string, string> valuesDict)
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var dataName = (DataNameAttribute)Attribute.GetCustomAttribute(property, typeof(DataNameAttribute));
                string value;
                if (dataName == null || !valuesDict.TryGetValue(dataName.Header.ToLower(), out value) || string.IsNullOrEmpty(value))
                    continue;

                try
                {
                    property.SetValue(this, ConvertCell(value, property.PropertyType));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    Debug.LogErrorFormat("[{0}] column `{1}`: can't read `{2}` as {3}", GetType().Name, dataName.Header, value, property.PropertyType.Name);
                }
            }
        }

        /// <summary>
        /// Reads a column that has no DataName property; a missing or empty cell gives default(T).
        /// </summary>
        protected T Parse<T>(string key, Dictionary<string, string> valuesDict)
        {
            string value;
            if (!valuesDict.TryGetValue(key.ToLower(), out value) || string.IsNullOrEmpty(value))
                return default(T);

            return (T)ConvertCell(value, typeof(T));
        }

        static object ConvertCell(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value.Trim(), true);

            return Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
