/*
 * Inspector-editable pair of a Joint and a GameObject.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    [System.Serializable]
    public class JointInfo {
        public Joint joint;
        public GameObject obj;
    }
}
