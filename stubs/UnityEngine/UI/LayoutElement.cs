// Stand-in for Unity's UnityEngine.UI.LayoutElement: plain values; -1 means not set, as in Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public virtual float preferredWidth { get; set; } = -1f;

        public virtual float preferredHeight { get; set; } = -1f;

        public virtual float flexibleHeight { get; set; } = -1f;
    }
}
