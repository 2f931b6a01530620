using System;
using UnityEngine;

namespace DalriVex.FSM
{
    public static class Utils
    {
        public static bool IsSimpleType(this object t)
        {
            // Throws on null. String counts as simple though it is not primitive, and decimal does
            // not.
            Type typeOfVal = t.GetType();
            return typeOfVal.IsPrimitive || typeOfVal.Equals(typeof(string));
        }
    }
}
