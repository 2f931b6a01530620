// Stand-in for Unity's UnityEngine.UI.CanvasScaler: a fixed scale of 1.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
