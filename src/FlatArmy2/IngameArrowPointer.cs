/*
 * Places a randomly colored marker on the screen line from the Soul toward Target while Target is
 * off screen, and hides it while Target is in view.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class IngameArrowPointer : MonoBehaviour {
        public Transform Target { get; set; }

        private Renderer rend;

        public Color Color {
            set { rend.material.color = value; }
        }

        void Awake() {
            this.rend = this.GetComponent<Renderer>();
            Color = Random.ColorHSV();
        }

        void Update() {
            if (Soul.Instance == null) {
                return;
            }

            Vector2 screenTarget = Camera.main.WorldToScreenPoint(this.Target.position + Vector3.up);
            Vector2 screenSoul = Camera.main.WorldToScreenPoint(Soul.Instance.transform.position + Vector3.up);
            // The offset is capped at 30% of the screen height: 324 pixels on a 1080-pixel screen,
            // where the mark is 108 pixels.
            Vector2 lookDir = Vector2.ClampMagnitude(screenTarget - screenSoul, Screen.height * 0.3f);
            Vector2 screenPoint = screenSoul + lookDir;

            Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
            bool inView = screenRect.Contains(screenTarget);

            if (!inView) {
                float markSize = Screen.height * .1f;
                Rect rect = new Rect(screenPoint.x, screenPoint.y, markSize, markSize);
                Helper.ScreenToWorld(this.transform, rect, -0.99f);
                // Up faces away from the target, along the target-to-Soul direction.
                this.transform.up = -lookDir.normalized;
            }

            // The renderer is only touched when visibility changes.
            if (this.rend.enabled == inView) {
                this.rend.enabled = !inView;
            }
        }
    }
}
