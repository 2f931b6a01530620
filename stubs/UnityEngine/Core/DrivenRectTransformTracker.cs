// Stand-in for Unity's UnityEngine.DrivenRectTransformTracker and DrivenTransformProperties: an editor-only lock, does nothing.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        All = -1
    }

    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }

        public void Clear() { }
    }
}
