// Stand-in for Unity's UnityEngine.HideFlags: stored, never acted on.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
