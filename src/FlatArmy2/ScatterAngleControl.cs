/*
 * Draws a spread indicator as two markers set Distance along a smoothed Direction and rotated by
 * plus and minus Angle around this object's position, hidden when either value is zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class ScatterAngleControl : MonoBehaviour {
        [SerializeField]
        private Transform itemUp;

        [SerializeField]
        private Transform itemDown;

        [SerializeField]
        private List<Renderer> render;

        public Vector2 Direction { get; set; }
        public float Angle { get; set; }
        public float Distance { get; set; }

        private Vector2 lerpedDirection;

        void Awake() {
        }

        void Update() {
            // Smoothing covers most of the gap each frame (about 0.83 at 60 fps), renormalized to
            // unit length.
            this.lerpedDirection = Vector3.Lerp(this.lerpedDirection, Direction.normalized, Time.deltaTime * 50f).normalized;
            Vector3 dir = new Vector3(this.lerpedDirection.x, this.lerpedDirection.y);
            // Angle is clamped to 0..90 and written back to the property.
            this.Angle = Mathf.Clamp(this.Angle, 0, 90);

            if (this.Angle == 0 || this.Distance == 0) {
                this.render.ForEach(r => {
                    if (r.enabled) {
                        r.enabled = false;
                    }
                });
            } else {
                this.render.ForEach(r => {
                    if (!r.enabled) {
                        r.enabled = true;
                    }
                });

                // Each marker faces back along the direction before its rotation about Z, so the
                // pair opens symmetrically.
                this.itemUp.transform.localPosition = dir * this.Distance;
                this.itemUp.transform.right = -dir;
                this.itemUp.transform.RotateAround(transform.position, Vector3.forward, this.Angle);

                this.itemDown.transform.localPosition = dir * this.Distance;
                this.itemDown.transform.right = -dir;
                this.itemDown.transform.RotateAround(transform.position, Vector3.forward, -this.Angle);
            }
        }
    }
}
