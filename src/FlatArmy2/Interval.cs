/*
 * Stores a closed numeric range with its endpoints sorted, and maps between values in the range
 * and fractions of it.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class Interval
    {
        public Interval(float p1, float p2)
        {
            Min = Mathf.Min(p1, p2);
            Max = Mathf.Max(p1, p2);
        }

        public float Min { get; set; }
        public float Max { get; set; }

        public bool Contain(float value)
        {
            return value >= Min && value <= Max;
        }

        /// <summary>
        /// Not clamped: for Interval(10, 20), 0.25 gives 12.5 and 1.5 extrapolates to 25;
        /// GetPercent clamps first, so GetPercent(25) is 1.
        /// </summary>
        public float GetValue(float value)
        {
            return Min + (Max - Min) * value;
        }

        public float GetPercent(float value)
        {
            try
            {
                return (Mathf.Clamp(value, Min, Max) - Min) / (Max - Min);
            }
            catch (DivideByZeroException)
            {
                throw new Exception("Operation not available");
            }
        }

        public override string ToString()
        {
            return string.Format("[Interval] {0} .. {1}", Min, Max);
        }
    }
}
