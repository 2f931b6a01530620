/*
 * Holds the last direction and held state of every StickerType in one shared instance and turns
 * stick presses and releases into start and end action events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class InGameInputControl {
        public event Action<StickerType, Vector2> OnEndAction;
        public event Action<StickerType, Vector2> OnStartAction;
        public Dictionary<StickerType, Vector2> Vectors { get; set; }
        public Dictionary<StickerType, bool> States { get; set; }

        public static InGameInputControl Instance { get { return InGameInputControl.instance; } }
        private static InGameInputControl instance = new InGameInputControl();

        /// <summary>
        /// Seeds every enum value, so SetStick can index States without a missing-key error.
        /// </summary>
        public InGameInputControl() {
            this.Vectors = new Dictionary<StickerType, Vector2>();
            this.States = new Dictionary<StickerType, bool>();
            foreach (StickerType stick in Helper.GetEnumValues<StickerType>()) {
                this.Vectors[stick] = Vector2.zero;
                this.States[stick] = false;
            }
        }

        public void CallAction(StickerType stick, Vector2 dir) {
            if (this.OnStartAction != null) {
                this.OnStartAction(stick, dir.normalized);
            }
        }

        public void SetStick(StickerType stick, Vector2 dir, bool state) {
            // An end action fires only on a release whose direction is longer than 0.5: (0.3, 0.3)
            // at release, about 0.42 long, fires nothing.
            if (this.States[stick] && !state && dir.magnitude > 0.5f) {
                if (this.OnEndAction != null) {
                    this.OnEndAction(stick, dir.normalized);
                }
            }
            this.Vectors[stick] = dir;
            this.States[stick] = state;
        }

        public void SetSticksToZero() {
            // Keys are copied because SetStick writes into Vectors during the loop; the zero
            // direction means no end action fires.
            foreach (StickerType stick in this.Vectors.Keys.ToList()) {
                this.SetStick(stick, Vector2.zero, false);
            }
        }
    }
}
