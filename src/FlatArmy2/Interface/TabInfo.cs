using UnityEngine;

namespace DalriVex.FlatArmy2.Interface
{
    /// <summary>
    /// A tab header; its secondary checkmark marks the selected tab.
    /// </summary>
    public class TabInfo : MonoBehaviour
    {
        public GameObject SecondaryCheckmark;
    }
}
