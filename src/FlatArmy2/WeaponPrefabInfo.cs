using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Component on a weapon model: the hit effects of its shots and what a shot does.
    /// </summary>
    public class WeaponPrefabInfo : MonoBehaviour
    {
        public GameObject WallEffectPrefab;
        public GameObject PlayerEffectPrefab;

        /// <summary>
        /// Runs on every client for every shot of the player holding this weapon.
        /// </summary>
        public virtual void Shoot(ShootInfo info, GamePlayer player, PlayerWeaponInstance weapon)
        {
        }
    }
}
