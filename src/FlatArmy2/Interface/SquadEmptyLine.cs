/*
 * A clickable row with one button that runs a single action supplied by the caller; each AddAction
 * call replaces any earlier listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace DalriVex.FlatArmy2.Interface
{
    public class SquadEmptyLine : MonoBehaviour
    {
        [SerializeField]
        private Button btn;

        public void AddAction(UnityAction action)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(action);
        }
    }
}
