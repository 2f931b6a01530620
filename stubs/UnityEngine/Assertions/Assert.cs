// Stand-in for Unity's UnityEngine.Assertions.Assert: a failed check throws AssertionException.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    /// <summary>
    /// These checks always run, whereas Unity's are conditional on UNITY_ASSERTIONS and vanish from
    /// builds without it.
    /// </summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException("Value was False", message);
            }
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition)
            {
                throw new AssertionException("Value was True", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                throw new AssertionException("Values are not equal: expected " + expected + ", got " + actual, message);
            }
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null)
            {
                throw new AssertionException("Value was Null", message);
            }
        }
    }
}
