/*
 * Component holding references to one armory group's icon image, selection target and notification
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DalriVex.FlatArmy2.Interface.Armory
{
    public class ArmoryGroupInfo : MonoBehaviour
    {
        public Image Icon;
        public SelectionTarget Selection;
		public GameObject Notification;
    }


}
