/*
 * Forwards trigger enter and exit to the onCollision event as true and false with the other
 * object, for listeners such as AcidCave.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class ButtonBehaviour : MonoBehaviour {
        public Animation animaButton;

        public event Action<bool, GameObject> onCollision;

        void Start() {

        }

        void Update() {

        }

        void OnTriggerEnter(Collider other) {
            // No event is raised when nobody subscribed.
            if (this.onCollision != null) {
                this.onCollision(true, other.gameObject);
            }
        }
        void OnTriggerExit(Collider other) {
            if (this.onCollision != null) {
                this.onCollision(false, other.gameObject);
            }
        }
    }
}
