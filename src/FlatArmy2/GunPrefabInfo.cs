using UnityEngine;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A gun or grenade: each shot takes a charge from the pool "Bullets/{BulletType}" and sends
    /// it off from the muzzle.
    /// </summary>
    public class GunPrefabInfo : WeaponPrefabInfo
    {
        /// <summary>
        /// Muzzle point in the gun's local space.
        /// </summary>
        public Vector2 barrel;
        public Renderer[] flares = new Renderer[0];
        public Transform LaserRay;

        /// <summary>
        /// A weapon with more shells (a shotgun) scatters them at random within the shot's Angle
        /// either side; a single charge keeps the direction the shooter already scattered.
        /// </summary>
        public override void Shoot(ShootInfo info, GamePlayer player, PlayerWeaponInstance weapon)
        {
            int shells = Mathf.Max(1, weapon.Props.MoreShells);
            for (int i = 0; i < shells; i++)
            {
                var shell = info;
                if (shells > 1)
                {
                    shell = new ShootInfo
                    {
                        Position = info.Position,
                        Direction = Quaternion.Euler(0, 0, Random.Range(-info.Angle, info.Angle)) * info.Direction,
                        WeaponSlot = info.WeaponSlot,
                        DamageMod = info.DamageMod,
                        Angle = info.Angle,
                        DamageType = info.DamageType,
                        Subject = info.Subject
                    };
                }
                BulletPool.Instance.GetFreeBullet<Bullet>(weapon.Props.BulletType).Set(shell, player, weapon);
            }
        }
    }
}
