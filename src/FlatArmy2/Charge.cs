using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A pooled projectile. It is free while its object is inactive. Set launches it from the shot;
    /// it stops at a hit or when its LifeTime runs out, and a hand grenade or launcher charge then
    /// explodes, hurting every hittable player within the weapon's ExplosionZone.
    /// </summary>
    public class Charge : MonoBehaviour
    {
        public float LifeTime = 2f;

        protected ShootInfo shootInfo;
        protected PlayerWeaponInstance instance;
        protected int chargeIndex = -1;
        protected bool stopped;

        private float stopTime;
        private float hideTime;

        public BasePlayer Owner { get; protected set; }

        public Vector3 Velocity { get; protected set; }

        public float Damage { get; protected set; }

        public bool Visible
        {
            get { return gameObject.activeSelf; }
        }

        protected virtual bool IsExplosive
        {
            get { return shootInfo.DamageType == DamageTypeEnum.HandGrenade || shootInfo.DamageType == DamageTypeEnum.Launcher; }
        }

        public virtual void Set(ShootInfo info, BasePlayer shooter, PlayerWeaponInstance instance)
        {
            shootInfo = info;
            Owner = shooter;
            this.instance = instance;
            stopped = false;
            Damage = instance.Props.Damage * info.DamageMod;
            Velocity = info.Direction.normalized * instance.Props.BulletSpeed;
            transform.position = new Vector3(info.Position.x, info.Position.y);
            stopTime = Time.time + LifeTime;
            hideTime = float.MaxValue;
            chargeIndex = shooter is LocalPlayer ? (shooter as LocalPlayer).AddChargeIndex(info.WeaponSlot) : -1;
            gameObject.SetActive(true);
        }

        public virtual void Update()
        {
            if (!Visible)
            {
                return;
            }
            if (!stopped && Time.time >= stopTime)
            {
                Stop(transform.position);
            }
            if (Time.time >= hideTime)
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void Stop(Vector3 point)
        {
            stopped = true;
            transform.position = point;
            hideTime = Time.time + 0.5f;
            if (IsExplosive)
            {
                Explode(point);
            }
        }

        protected void Explode(Vector3 point)
        {
            var client = Main.Instance.PhotonClient;
            if (client == null || client.CurrentRoom == null || client.CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started)
            {
                return;
            }
            foreach (var victim in client.Players.ToList())
            {
                var offset = (Vector3)victim.Position + Vector3.up * 0.5f - point;
                if (offset.magnitude <= instance.Props.ExplosionZone && victim.CanHitBy(Owner, true))
                {
                    victim.TakeDamage(Owner, offset.normalized, Damage, shootInfo.DamageType, instance.Item.StuffId,
                        new DamageHitInfo { LocalPoint = Vector3.up * 0.5f, Velocity = offset.normalized, PlayerEffectPrefab = instance.Info.PlayerEffectPrefab });
                }
            }
        }

        /// <summary>
        /// A hand grenade bounces off walls at half speed; other charges stop. The caller still
        /// moves it by the whole step, so it is set back by that step to end it at the wall.
        /// </summary>
        protected bool IsRicochet(RaycastHit hit, Vector3 move)
        {
            if (shootInfo.DamageType != DamageTypeEnum.HandGrenade)
            {
                return false;
            }
            Velocity = (Velocity - 2f * Vector3.Dot(Velocity, hit.normal) * hit.normal) * 0.5f;
            transform.position = hit.point - move;
            return true;
        }

        protected void SpawnHitEffect(RaycastHit hit)
        {
            EffectPool.CreateWallHit(hit.point, hit.normal, instance.Info.WallEffectPrefab);
        }
    }
}
