/*
 * Holds the parts of one shop tab as public fields set in the editor. RequireComponent makes sure
 * the object has a SelectionTarget, and Selection looks it up on first use and then reuses the
 * cached reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    /// <summary>
    /// Prefab references of one shop tab, which ShopTab clones and fills.
    /// </summary>
    [RequireComponent(typeof(SelectionTarget))]
    public class ShopTabInfo : MonoBehaviour
    {
        public Text label;
        public ShopListItem itemPrefab;
        public GameObject secondaryCheckmark;
        public GameObject noItems;
        public ScrollRect scrollRect;

        private SelectionTarget selection;

        public SelectionTarget Selection
        {
            get
            {
                if (selection == null)
                {
                    selection = GetComponent<SelectionTarget>();
                }
                return selection;
            }
        }
    }
}
