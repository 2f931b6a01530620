using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Shot flash projector; FixScaleParent is the model whose mirroring it follows.
    /// </summary>
    public class ProjectorBehaviour : MonoBehaviour
    {
        public Transform FixScaleParent { get; set; }
    }
}
