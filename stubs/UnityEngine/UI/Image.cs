// Stand-in for Unity's UnityEngine.UI.Image: sprite and fill as plain values, nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ILayoutElement
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Math.Clamp(value, 0f, 1f); }
        }

        // The sprite's size in pixels; 0 without a sprite.
        public virtual float preferredWidth
        {
            get { return sprite != null ? sprite.rect.width : 0f; }
        }

        public virtual float preferredHeight
        {
            get { return sprite != null ? sprite.rect.height : 0f; }
        }
    }
}
