using UnityEngine;

namespace DalriVex.FlatArmy2.Interface
{
    /// <summary>
    /// A card of the skill tree: its selection target takes the clicks, and SpecialSelection is
    /// the highlight the tutorial switches on.
    /// </summary>
    [RequireComponent(typeof(SelectionTarget))]
    public class SkillCard : MonoBehaviour
    {
        public Transform SpecialSelection;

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
