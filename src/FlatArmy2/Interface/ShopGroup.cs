/*
 * Holds a shop group's numeric id and icon on a UI object, caches the required SelectionTarget on
 * first access, and uses the id text as both the object name and its string form.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    [RequireComponent(typeof(SelectionTarget))]
    public class ShopGroup : MonoBehaviour
    {
        [SerializeField]
        private Image icon;

        private SelectionTarget selection;

        public Image IconImage { get { return icon; } }
        public int Id { get; private set; }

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

        /// <summary>
        /// Sets the object name to the id text, so ToString returns the same value; for example, id
        /// 7 gives "7".
        /// </summary>
        public void Init(int id, Sprite icon)
        {
            name = id.ToString();
            Id = id;
            this.icon.sprite = icon;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
