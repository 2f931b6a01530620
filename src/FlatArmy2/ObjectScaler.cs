/*
 * Pulses uniform scale from max down to min and back once per period.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    class ObjectScaler : MonoBehaviour {

        public float minScale = 0.01f;
        public float maxScale = 1f;
        public float period = 1f;

        void Update() {
            float phase = Time.time % this.period / this.period;
            // At a quarter period gamma is 0.5, halfway.
            float gamma = Mathf.Abs(phase - 0.5f) * 2;
            this.transform.localScale = Vector3.one * Mathf.Lerp(this.minScale, this.maxScale, gamma);
        }

    }
}
