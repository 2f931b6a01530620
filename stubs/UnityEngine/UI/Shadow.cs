// Stand-in for Unity's UnityEngine.UI.Shadow: plain values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; }

        public Vector2 effectDistance { get; set; }
    }
}
