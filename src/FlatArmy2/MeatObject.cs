using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Gore piece of a ragdoll, hidden until its limb breaks off.
    /// </summary>
    public class MeatObject : MonoBehaviour
    {
        public void Enable()
        {
            gameObject.SetActive(true);
        }
    }
}
