// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: hits nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
