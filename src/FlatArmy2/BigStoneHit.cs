/*
 * Shows or hides the first child of this object on request.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class BigStoneHit : MonoBehaviour {
        public void Switch(bool value) {
            this.transform.GetChild(0).gameObject.SetActive(value);
        }
    }
}
