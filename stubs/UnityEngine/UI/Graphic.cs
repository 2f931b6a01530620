// Stand-in for Unity's UnityEngine.UI.Graphic: colour and material as plain values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Material assignedMaterial;

        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        // Unity hands out a shared default material when none is set.
        public virtual Material material
        {
            get { return assignedMaterial ?? DefaultMaterial; }
            set { assignedMaterial = value; }
        }

        public virtual Material materialForRendering
        {
            get { return material; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        private static Material defaultMaterial;

        private static Material DefaultMaterial
        {
            get { return defaultMaterial ?? (defaultMaterial = new Material((Shader)null)); }
        }
    }
}
