// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot and size as plain values; rect from the parent's size.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// This is a plain value here. Unlike Unity, setting it does not move localPosition or
        /// position, and changing those does not change it.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }

        // A root takes the screen as its parent's size.
        Vector2 ParentSize
        {
            get { return parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height); }
        }

        public Rect rect
        {
            get
            {
                var parentSize = ParentSize;
                float w = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = ParentSize;
            var delta = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
            }
            else
            {
                delta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
            }
            sizeDelta = delta;
        }
    }
}
