// Stand-in for Unity's UnityEngine.UI.ScrollRect: plain values, nothing scrolls by itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public Vector2 velocity { get; set; }
    }
}
