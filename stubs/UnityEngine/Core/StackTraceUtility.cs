// Stand-in for Unity's UnityEngine.StackTraceUtility: the managed stack trace of the caller.
using System.Diagnostics;

namespace UnityEngine
{
    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return new StackTrace(1, true).ToString();
        }
    }
}
