using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A melee weapon: the swing hits every hittable player within the weapon's AttackRange on
    /// the side it faces.
    /// </summary>
    public class MeleePrefabInfo : WeaponPrefabInfo
    {
        public GameObject SwipePrefab;

        public GameObject EffectInstance { get; set; }

        /// <summary>
        /// Shows the swipe effect for the swing's duration; 0 hides it.
        /// </summary>
        public void SetDuration(float duration)
        {
            if (EffectInstance == null)
            {
                return;
            }
            EffectInstance.SetActive(duration > 0);
        }

        public override void Shoot(ShootInfo info, GamePlayer player, PlayerWeaponInstance weapon)
        {
            var room = Main.Instance.PhotonClient.CurrentRoom;
            if (room == null || room.GameStatus != GameRoom.GameStatusEnum.Started || !player.Alive)
            {
                return;
            }
            foreach (var victim in Main.Instance.PhotonClient.Players.ToList())
            {
                var offset = victim.Position - player.Position;
                if (offset.magnitude <= weapon.Props.AttackRange && offset.x * info.Direction.x >= 0 && victim.CanHitBy(player))
                {
                    victim.TakeDamage(player, info.Direction, weapon.Props.Damage * info.DamageMod, weapon.Item.StuffWeapon.DamageType, weapon.Item.StuffId,
                        new DamageHitInfo { LocalPoint = Vector3.up, Velocity = info.Direction, PlayerEffectPrefab = PlayerEffectPrefab });
                }
            }
        }
    }
}
