/*
 * Trigger handler for a big stone: it retriggers hit effects on interactive objects it passes and
 * deals 10 damage to players it touches.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2 {
    public class BigStoneBehaviour : MonoBehaviour {
        void OnTriggerEnter(Collider other) {
            GameObject go = other.gameObject;
            if (Helper.IsOnLayer(go, LayerEnum.Interactive)) {
                BigStoneHit stoneHit = go.GetComponent<BigStoneHit>();
                if (stoneHit != null) {
                    // Off then on makes the child reactivate even when it was already active.
                    stoneHit.Switch(false);
                    stoneHit.Switch(true);
                }
            }

            if (Helper.IsOnLayer(go, LayerEnum.Player)) {
                // Points from the stone to the player's collider center.
                Vector3 normal = (other.bounds.center - this.transform.position).normalized;
                DamageBody dBody = go.GetComponent<DamageBody>();
                if (dBody != null) {
                    dBody.Player.TakeDamage(null, normal, 10f, DamageTypeEnum.VoidZone);
                }
            }

        }
    }
}
