/*
 * Tutorial opponent built on CombatBot, with movement, spawning, damage and shooting switched by
 * public flags. ManualRespawn, ManualShoot and ManualMovement place, fire and walk the bot
 * directly. Service stops movement once the bot is within 0.3 units of a waypoint given to
 * ManualMovement. TakeDamage keeps the bot alive through a set number of light hits before one
 * lethal hit.
 */
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FlatArmy2.Character.Inventory;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class TutorialBot : CombatBot
    {
        public enum ShootingAbility
        {
            Allow, AllowWithCooldown, MeleeOnly, Disallow
        }

        private bool isAbleToMove = false;

        private float lastShootingTime;
        private float shootingCooldown = 2.2f;
        /// <summary>
        /// -1 means no limit: countOfShoots starts at 0 and only grows, so the equality test in
        /// Shoot never matches.
        /// </summary>
        private int shootsLimit = -1;

        private int nonDamageHitsTaken = 0;
        private int countOfShoots = 0;

        /// <summary>
        /// Vector2.zero marks that no ManualMovement target is pending.
        /// </summary>
        private Vector2 desiredPosition = Vector2.zero;

        /// <summary>
        /// Number of light hits absorbed while IsNotTakingDamage is on, before the next hit turns
        /// lethal.
        /// </summary>
        private int nonDamageHits = 8;

        public TutorialBot(LoadBalancingClient client, string name, int actorID) : base(client, name, actorID) {
        }

        public bool IsAbleToSpawn { get; set; }

        public bool IsNotTakingDamage { get; set; }

        public ShootingAbility Shooting { get; set; }

        public override bool IsAbleToMove {
            get {
                return isAbleToMove;
            }

            // Any change also drops the pending target, so the arrival check in Service stops
            // after it disables movement.
            set {
                isAbleToMove = value;
                desiredPosition = Vector2.zero;
            }
        }

        public float ShootingCooldown {
            get {
                return shootingCooldown;
            }
            set {
                this.shootingCooldown = value;
            }
        }

        public int ShootsLimit {
            get {
                return shootsLimit;
            }
            set {
                this.shootsLimit = value;
            }
        }

        private TutorialLevel TutorialLevel {
            get {
                // Explicit cast, so it throws when the current level is not a TutorialLevel.
                return (TutorialLevel)DalriVex.FlatArmy2.Level.Instance;
            }
        }

        /// <summary>
        /// Resets the cooldown clock and equips a common bullet weapon plus the weapon with the
        /// given stuff id. It then sets 150 hit points and no grenades and announces the respawn at
        /// the waypoint with the given Id. Entries are keyed by weapon slot, so the two weapons
        /// must use different slots or Hashtable.Add throws. First throws if no waypoint has that
        /// Id.
        /// </summary>
        public virtual void ManualRespawn(int waypointId, int weaponStuffId = 35) {
            lastShootingTime = Time.time;

            {
                ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable();
                ExitGames.Client.Photon.Hashtable respawnData = new ExitGames.Client.Photon.Hashtable();

                WeaponItem[] items = new[] { WeaponItem.Create(Rarity.Common, DamageTypeEnum.Bullet), new WeaponItem(weaponStuffId) };

                foreach (WeaponItem item in items) {
                    data.Add(PropertyEnum.Weapon(item.StuffWeapon.Slot), item);
                    data.Add(PropertyEnum.WeaponProps(item.StuffWeapon.Slot), item.GetWeaponPropsFull());

                    respawnData.Add(PropertyEnum.Weapon(item.StuffWeapon.Slot), item);
                    respawnData.Add(PropertyEnum.WeaponProps(item.StuffWeapon.Slot), item.GetWeaponPropsFull());
                }

                SetCustomProperties(data);

                HitPoints = 150;
                MaxHitPoints = HitPoints;
                Grenades = 0;

                {
                    Vector2 waypoint = DalriVex.FlatArmy2.Level.Instance.LevelMapInfo.WayPoints.First(w => w.Id == waypointId).Position;

                    // Init snaps to the nearest ground waypoint, so the respawn is sent from
                    // pathfinder.Position rather than the raw waypoint.
                    pathfinder.Init(waypoint);

                    Main.Instance.PhotonClient.SendRespawn(pathfinder.Position, respawnData, this);
                    SetCustomProperty("ALV", true);
                }
            }
        }

        /// <summary>
        /// Fires straight at the local player without going through Shoot, so the shooting mode,
        /// the cooldown and countOfShoots do not apply.
        /// </summary>
        public virtual void ManualShoot(bool isMelee = false) {
            Vector2 toPlayer = Main.Instance.PhotonClient.LocalPlayer.Position - Position;
            Vector2 direction = toPlayer.normalized;

            LastShootingVector = direction;

            ShootInfo info = new ShootInfo();

            info.Position = GunBarrelPosition;
            info.Direction = direction;
            info.WeaponSlot = isMelee ? WeaponSlotEnum.Melee : WeaponSlotEnum.Primary;
            info.DamageMod = 1;
            info.Subject = this;

            Main.Instance.PhotonClient.SendShoot(info);
        }

        public virtual void ManualMovement(int waypointId) {
            Vector2 waypoint = DalriVex.FlatArmy2.Level.Instance.LevelMapInfo.WayPoints.First(w => w.Id == waypointId).Position;

            desiredPosition = waypoint;

            pathfinder.SetDesiredPosition(waypoint);
        }

        /// <summary>
        /// Respawns requested through the base are ignored until IsAbleToSpawn is set.
        /// </summary>
        public override void DoRespawn() {
            if (!IsAbleToSpawn) {
                return;
            }

            base.DoRespawn();
        }

        public override void OnDie(DeathInfo info) {
            // The tutorial level is told of the death before the base death handling runs.
            TutorialLevel.OnBotDie();

            base.OnDie(info);
        }

        public override void OnKill(DeathInfo info) {
            base.OnKill(info);
        }

        /// <summary>
        /// Once countOfShoots equals ShootsLimit, every further shot is dropped. AllowWithCooldown
        /// fires only when strictly more than ShootingCooldown seconds have passed: with the last
        /// shot at 10.0 and a cooldown of 2.2, a shot at 12.2 is blocked and one at 12.3 fires.
        /// MeleeOnly counts the shot and forces the melee slot but leaves lastShootingTime
        /// unchanged.
        /// </summary>
        public override void Shoot(BasePlayer player, WeaponSlotEnum slot) {
            if (countOfShoots == shootsLimit) {
                return;
            }

            switch (Shooting) {
                case ShootingAbility.Allow: {
                    ++countOfShoots;

                    lastShootingTime = Time.time;

                    base.Shoot(player, slot);
                    break;
                }

                case ShootingAbility.AllowWithCooldown: {
                    float sinceLastShot = Time.time - lastShootingTime;

                    if (sinceLastShot > shootingCooldown) {
                        ++countOfShoots;

                        lastShootingTime = Time.time;

                        base.Shoot(player, slot);
                    }

                    break;
                }

                case ShootingAbility.MeleeOnly: {
                    ++countOfShoots;
                    base.Shoot(player, WeaponSlotEnum.Melee);
                    break;
                }

                case ShootingAbility.Disallow: {
                    break;
                }
            }
        }

        protected override void SendMove() {
            base.SendMove();
        }

        public override void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType, int StuffWeaponId, DamageHitInfo damageInfo) {
            if (IsNotTakingDamage) {
                // While protected, other damage types deal 1. A bullet, a hand grenade or any hit
                // after eight light ones deals 1000 and ends the protection. At the fifth light
                // hit (counter at 4), a bot that has not yet shot fires once at the player.
                if (nonDamageHitsTaken >= nonDamageHits || damageType == DamageTypeEnum.Bullet || damageType == DamageTypeEnum.HandGrenade) {
                    damage = 1000;
                    IsNotTakingDamage = false;
                } else {
                    damage = 1;

                    if (nonDamageHitsTaken == nonDamageHits / 2 && countOfShoots == 0) {
                        ManualShoot();
                    }
                }

                ++nonDamageHitsTaken;
            }

            base.TakeDamage(damager, direction, damage, damageType, StuffWeaponId, damageInfo);
        }

        /// <summary>
        /// Arrival within 0.3 units disables movement, and through the IsAbleToMove setter this
        /// also clears desiredPosition.
        /// </summary>
        public override void Service(float delta) {
            if (desiredPosition != Vector2.zero) {
                if ((Position - desiredPosition).magnitude < 0.3) {
                    IsAbleToMove = false;
                }
            }  

            base.Service(delta);
        }
    }
}
