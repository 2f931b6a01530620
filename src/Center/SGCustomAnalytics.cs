/*
 * Builds JSON analytics payloads and hands them to SGBackend.Send. LogEvent sends a category, name
 * and uid with arrays of numbers and strings to the event endpoint. LogCustomEvent turns a schema
 * into a table name plus a positional field array, converting each field with GetNode. GetNode
 * turns collections into nested arrays, DateTime into a UTC string, bools into JSON bools, numbers
 * into values rounded to two places, and anything else into its ToString text. Both senders catch
 * and log every exception, so callers never see one, and an exception raised before the send means
 * the callback is not called.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;
using DalriVex.Center.SimpleJSON;



namespace DalriVex.Center
{
    public class SGCustomAnalytics
    {
        protected BaseWebClient webClient;

        protected const string eventUrl = "/api/event";
        protected const string customEventUrl = "/api/custom_event";


        public SGCustomAnalytics()
        {
        }

        /// <summary>
        /// A null decimalValues or stringValues makes its foreach throw; the exception is caught
        /// below and nothing is sent.
        /// </summary>
        public static void LogEvent(string category, string name, string uid, double[] decimalValues, string[] stringValues, BaseWebClient.DResult<string> callback)
        {
                try
                {
                    JSONObject data = new JSONObject();
                    data["category"] = category;
                    data["name"] = name;
                    data["uid"] = uid;

                    JSONArray decArr = new JSONArray();
                    foreach (var value in decimalValues)
                    {
                        // These numbers go out unrounded, unlike custom event fields, which pass
                        // through GetNode.
                        decArr.Add(value);
                    }
                    data["decimal_values"] = decArr;

                    JSONArray strArr = new JSONArray();
                    foreach (var value in stringValues)
                    {
                        strArr.Add(value);
                    }
                    data["string_values"] = strArr;

                    SGBackend.Send<string>(eventUrl, data, callback, null);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
        }

        public static void LogCustomEvent(ICustomEventSchema schema, BaseWebClient.DResult<string> callback)
        {
            // The schema's Name becomes the table, and the array order from ToObjectArray is the
            // only thing that ties each value to its column.
            LogCustomEvent(schema.Name, schema.ToObjectArray(), callback);
        }
        
        private static void LogCustomEvent(string table, object[] fields, BaseWebClient.DResult<string> callback)
        {
            try
            {

                JSONObject data = new JSONObject();
                data["table"] = table;

                JSONArray fieldsArr = new JSONArray();
                for (int i = 0; i < fields.Length; i++)
                {
                        fieldsArr.Add(GetNode(fields[i]));
                }
                data["fields"] = fieldsArr;


                // Logs the whole serialized payload before each send.
                Debug.Log(String.Format("send analytics {0}", data.ToString()));
                SGBackend.Send<string>(customEventUrl, data, callback, null);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
        /// <summary>
        /// The order of the checks matters: a string is not an ICollection and falls through to
        /// ToString. A null value passes every check and then throws on ToString; LogCustomEvent
        /// catches that, so the whole event is dropped.
        /// </summary>
        protected static JSONNode GetNode(object value)
        {
            if (value is ICollection)
            {
                var arr = new JSONArray();
                foreach (var item in (ICollection) value)
                {
                    arr.Add(GetNode(item));
                }
                return arr;
            }
            else if (value is DateTime)
            {
                var dt = (DateTime) value;
                // A Kind of Unspecified is treated as local time by ToUniversalTime. The format
                // has 24-hour time to whole seconds, with no fraction and no zone suffix.
                return new JSONString(dt.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else if (value is Boolean)
            {
                return new JSONBool(Convert.ToBoolean(value));
            }
            else if (IsNumeric(value))
            {
                // Every numeric type is widened to double and then rounded to two places: 3.14159
                // becomes 3.14 and 7 stays 7.
                return new JSONNumber(Math.Round(Convert.ToDouble(value), 2));
            }
            else
            {
                return new JSONString(value.ToString());
            }
        }
        
        protected static bool IsNumeric(object value)
        {
            // Null is not numeric, so GetNode falls through to ToString for null.
            return value != null ? IsNumeric(value.GetType()) : false;
        }

        protected static bool IsNumeric(Type type)
        {
            return IsNumeric(type, Type.GetTypeCode(type));
        }

        protected static bool IsNumeric(Type type, TypeCode typeCode)
        {
            // Decimal needs its own test because it is not primitive. IntPtr and UIntPtr are
            // primitive but have TypeCode Object, so they are excluded. An enum is not primitive
            // even though its TypeCode is that of its underlying integer, so GetNode sends an enum
            // value as its name.
            return typeCode == TypeCode.Decimal || (
                type.IsPrimitive
                && typeCode != TypeCode.Char
                && typeCode != TypeCode.Boolean
                && typeCode != TypeCode.Object);
        }
    }
}
