/*
 * Drives a jetpack flame: SetPower shows the object and sizes its particles by power, and Update
 * hides it once power falls to 0.1 or below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class Jetpack : MonoBehaviour {
        Rigidbody forceTarget;
        List<ParticleSystem> particles;
        bool isActive = false;

        void Awake() {
            this.particles = this.GetComponentsInChildren<ParticleSystem>().ToList();
            foreach (ParticleSystem particle in this.particles) {
                var main = particle.main;
                // Starts with zero-size particles and emission on, hidden until power arrives.
                main.startSize = 0f;
                var emission = particle.emission;
                emission.enabled = true;
            }
            this.gameObject.SetActive(false);
        }

        void Update() {
            // A low SetPower only clears isActive; this check does the hiding, which works since
            // Update runs while the object is active.
            if (!this.isActive && this.gameObject.activeSelf) {
                this.gameObject.SetActive(false);
            }
        }

        public void SetPower(float power) {
            this.isActive = power > 0.1f;
            if (this.isActive) {
                foreach (ParticleSystem particle in this.particles) {
                    var main = particle.main;
                    main.startSize = power;
                }
                if (!this.gameObject.activeSelf) {
                    this.gameObject.SetActive(true);
                }
            }
        }
    }
}
