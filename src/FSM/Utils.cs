/*
 * Extension that reports whether a value is a primitive or a string; a null value throws at
 * GetType.
 */
using System;
using UnityEngine;

namespace DalriVex.FSM
{
    public static class Utils
    {
        public static bool IsSimpleType(this object value)
        {
            Type typeOfVal = value.GetType();
            return typeOfVal.IsPrimitive || typeOfVal.Equals(typeof(string));
        }
    }
}
