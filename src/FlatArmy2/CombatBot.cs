/*
 * Runs a computer-controlled player over Photon. Only the owning client builds the Pathfinder and
 * StateMachine, tracks hit points, ammo, reload and cooldowns, and broadcasts moves, shots,
 * respawns and deaths; other clients receive these through the NpcPlayer base. Service drives the
 * state machine every frame, SendMove runs on a 0.05 s timer, and the death, kill and assist
 * callbacks update the custom properties that hold the bot's counters.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// A bot. On the master client its own state machine of the bot states (from IdleState) and a
    /// Pathfinder steer it; it keeps its hit points and sends its moves, shots, Die and Respawn as
    /// the subject of the events. On the other clients it is only shown.
    /// </summary>
    public class CombatBot : NpcPlayer
    {
        /// <summary>
        /// Seconds during which an earlier damager still counts as an assister; a hit at 12.0 s
        /// counts for a death up to 22.0 s.
        /// </summary>
        private const float AssistTime = 10f;

        protected Pathfinder pathfinder;
        private StateMachine stateMachine;
        /// <summary>
        /// Time before which each slot may not fire again; a slot with no entry can fire at once.
        /// </summary>
        private readonly Dictionary<WeaponSlotEnum, float> nextShotTime = new Dictionary<WeaponSlotEnum, float>();
        /// <summary>
        /// Time of each damager's latest hit, used to pick assisters and cleared on respawn.
        /// </summary>
        private readonly Dictionary<BasePlayer, float> lastDamageTime = new Dictionary<BasePlayer, float>();
        /// <summary>
        /// Time.time at which the current reload ends; 0 means no reload is pending.
        /// </summary>
        private float reloadEndTime;

        public CombatBot(LoadBalancingClient client, string name, int actorID)
            : base(client, name, actorID)
        {
        }

        public int Ammo { get; private set; }

        public bool Sit { get; set; }

        public Vector2 LastShootingVector { get; set; }

        /// <summary>
        /// A bot that may not move stays where it is (its path is still followed in the background).
        /// </summary>
        public virtual bool IsAbleToMove
        {
            // Always true in this class, and setting it has no effect unless a subclass overrides
            // it.
            get { return true; }
            set { }
        }

        public Vector2 GunBarrelPosition
        {
            // One unit above Position, where shots start.
            get { return Position + Vector2.up; }
        }

        public float MaxPlayerSpeed
        {
            get { return AttachedAvatar != null ? AttachedAvatar.MaxPlayerSpeed : 0f; }
        }

        public override bool Alive
        {
            get { return base.Alive; }
            // Writing Alive goes through SetCustomProperty instead of the base setter, while
            // reading uses the base value.
            set { SetCustomProperty(PropertyEnum.Alive, value); }
        }

        /// <summary>
        /// Armour for a bot of this level: a common body, headgear and legs piece.
        /// </summary>
        public static Dictionary<ArmorSlotEnum, ArmorItem> MakeArmor(float elo, int level)
        {
            // One item for each ArmorSlotEnum value, each Common with 0.5 and the given level.
            var armor = new Dictionary<ArmorSlotEnum, ArmorItem>();
            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                armor[slot] = ArmorItem.Create(Rarity.Common, slot, 0.5f, level);
            }
            return armor;
        }

        public override void OnJoinRoom()
        {
            base.OnJoinRoom();
            // Every client reads max health from the custom property; only the owner goes on to
            // build the AI.
            MaxHitPoints = GetCustomProperty(PropertyEnum.MaxHealth, 0);
            if (!IsOwner)
            {
                return;
            }
            // The pathfinder uses the room's map and the avatar's top speed, which is 0 when no
            // avatar is attached.
            pathfinder = new Pathfinder(PhotonClient.CurrentRoom.Map, MaxPlayerSpeed);
            stateMachine = new StateMachine();
            stateMachine.Add(new IdleState(pathfinder, this));
            stateMachine.Add(new MovingState(pathfinder, this));
            stateMachine.Add(new ChaseState(pathfinder, this));
            stateMachine.Add(new MeleeState(pathfinder, this));
            stateMachine.Add(new BonusState(pathfinder, this));
            stateMachine.Add(new ConquestState(pathfinder, this));
            stateMachine.Add(new StayAndShootState(pathfinder, this));
            stateMachine.Add(new DeadState(pathfinder, this));
            // States are looked up by name, and the bot starts in IdleState.
            stateMachine.ChangeState("IdleState");
        }

        /// <summary>
        /// Comes back at a respawn point of the level with full health, clip and grenades.
        /// </summary>
        public virtual void DoRespawn()
        {
            // Ignored for a living bot, on a client that does not own it, or when no Level is
            // loaded.
            if (Alive || !IsOwner || DalriVex.FlatArmy2.Level.Instance == null)
            {
                return;
            }
            HitPoints = MaxHitPoints;
            lastDamageTime.Clear();
            // Only slots present in the custom properties are copied, each weapon together with
            // its props, to be sent with the respawn.
            var weapons = new Hashtable();
            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                if (CustomProperties.ContainsKey(PropertyEnum.Weapon(slot)))
                {
                    weapons[PropertyEnum.Weapon(slot)] = CustomProperties[PropertyEnum.Weapon(slot)];
                    weapons[PropertyEnum.WeaponProps(slot)] = CustomProperties[PropertyEnum.WeaponProps(slot)];
                }
            }
            var grenade = weapons[PropertyEnum.WeaponProps(WeaponSlotEnum.Grenade)] as StuffWeapon.Props;
            // The grenade count comes from the grenade's clip size, or 0 when the bot has no
            // grenade.
            Grenades = grenade != null ? (int)grenade.ClipSize : 0;
            pathfinder.Init(GetRespawnPoint());
            PhotonClient.SendRespawn(pathfinder.Position, weapons, this);
            Alive = true;
        }

        public override void OnRespawn(Vector2 pos, Hashtable weapons)
        {
            base.OnRespawn(pos, weapons);
            var primary = Weapons[WeaponSlotEnum.Primary];
            // Runs on every client that receives the respawn: ammo refills from the primary clip
            // and any pending reload is cancelled.
            Ammo = primary != null ? (int)primary.Props.ClipSize : 0;
            reloadEndTime = 0;
        }

        public bool CanShootNow(WeaponSlotEnum slot)
        {
            float next;
            // Every condition must hold: alive, a weapon in the slot, no reload running, the
            // slot's cooldown over, and for grenades at least one left. A reload blocks every
            // slot, not only the primary.
            return Alive && Weapons[slot] != null && Time.time >= reloadEndTime
                && (!nextShotTime.TryGetValue(slot, out next) || Time.time >= next)
                && (slot != WeaponSlotEnum.Grenade || Grenades > 0);
        }

        /// <summary>
        /// Fires the slot at the player. A grenade waits 0.5 s before the next, other slots their
        /// weapon's cooldown; a primary shot uses a round.
        /// </summary>
        public virtual void Shoot(BasePlayer player, WeaponSlotEnum slot)
        {
            var weapon = Weapons[slot];
            if (weapon == null)
            {
                return;
            }
            LastShootingVector = (player.Position - Position).normalized;
            // For grenades the 0.5 s delay replaces the weapon's cooldown.
            nextShotTime[slot] = Time.time + (slot == WeaponSlotEnum.Grenade ? 0.5f : GetActualCooldown(slot));
            if (slot == WeaponSlotEnum.Primary)
            {
                // Only primary shots use Ammo; Shoot does not test CanShootNow itself.
                Ammo--;
            }
            if (slot == WeaponSlotEnum.Grenade)
            {
                Grenades--;
            }
            // The damage type comes from the weapon's stuff definition, with a modifier of 1.
            PhotonClient.SendShoot(new ShootInfo
            {
                Position = GunBarrelPosition,
                Direction = LastShootingVector,
                WeaponSlot = slot,
                DamageType = weapon.Item.StuffWeapon.DamageType,
                DamageMod = 1,
                Subject = this
            });
        }

        /// <summary>
        /// Refills the clip; the bot cannot shoot until the weapon's reload time has passed.
        /// </summary>
        public void Reload()
        {
            var weapon = Weapons[WeaponSlotEnum.Primary];
            // A reload that is already running is not restarted.
            if (weapon == null || Time.time < reloadEndTime)
            {
                return;
            }
            // The clip is full at once, but CanShootNow stays false until reloadEndTime; a
            // ReloadTime of 2 at t=10 blocks shots until t=12.
            reloadEndTime = Time.time + weapon.Props.ReloadTime;
            Ammo = (int)weapon.Props.ClipSize;
        }

        /// <summary>
        /// Called every 0.05 s, which is about 20 position updates a second.
        /// </summary>
        [TimersManager.Timer(0.05f)]
        protected virtual void SendMove()
        {
            if (!IsOwner || !Alive || pathfinder == null)
            {
                return;
            }
            // A bot that may not move sends its current Position instead of the pathfinder's;
            // while Sit is set, the moving vector sent is Vector2.down.
            PhotonClient.SendPosition(IsAbleToMove ? pathfinder.Position : Position, Sit ? Vector2.down : pathfinder.LastMovingVector, LastShootingVector, false, null, this);
        }

        /// <summary>
        /// Only the master lowers a bot's hit points; at zero it sends the bot's Die.
        /// </summary>
        public override void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType, int StuffWeaponId, DamageHitInfo damageInfo)
        {
            // The base runs on every client first; only the owner, and only for a living bot that
            // is not invulnerable, changes hit points.
            base.TakeDamage(damager, direction, damage, damageType, StuffWeaponId, damageInfo);
            if (!IsOwner || !Alive || Invulnerable)
            {
                return;
            }
            BodyPartEnum bodyPart;
            // GetActualDamage also reports the body part that was hit, which goes into the death
            // info.
            HitPoints -= GetActualDamage(damage, damageType, damageInfo, MaxHitPoints, out bodyPart);
            if (damager != null && damager != this)
            {
                // Self-damage is not recorded, so a bot never assists in its own death.
                lastDamageTime[damager] = Time.time;
            }
            if (HitPoints > 0)
            {
                return;
            }
            // Assisters are damagers other than the killer whose last hit falls within AssistTime;
            // at t=30 a hit at t=21 counts and one at t=19 does not.
            var info = new DeathInfo
            {
                Victim = this,
                Killer = damager,
                Assisters = lastDamageTime.Where(o => o.Key != damager && Time.time - o.Value <= AssistTime).Select(o => o.Key).ToList(),
                DamageType = damageType,
                BodyPart = bodyPart,
                Direction = direction,
                StuffWeaponId = StuffWeaponId
            };
            // Alive is cleared before SendDie, so further damage is stopped by the check above.
            Alive = false;
            PhotonClient.SendDie(info, this);
        }

        public override void OnDie(DeathInfo info)
        {
            base.OnDie(info);
            if (!IsOwner)
            {
                return;
            }
            // Only the owner raises the death count and resets the streak, so the count rises once
            // per death.
            SetCustomProperties(new Hashtable
            {
                { PropertyEnum.Alive, false },
                { PropertyEnum.Deaths, GetCustomProperty(PropertyEnum.Deaths, 0) + 1 },
                { PropertyEnum.KillStreak, 0 }
            });
            // Switches the AI to DeadState.
            stateMachine.ChangeState("DeadState");
        }

        public override void OnKill(DeathInfo info)
        {
            base.OnKill(info);
            if (!IsOwner)
            {
                return;
            }
            // A kill adds 1 to the score only in rooms where kills give score.
            SetCustomProperties(new Hashtable
            {
                { PropertyEnum.Kills, GetCustomProperty(PropertyEnum.Kills, 0) + 1 },
                { PropertyEnum.KillStreak, KillStreak + 1 },
                { PropertyEnum.Score, Score + (CurrentRoom.IsKillsGiveScore ? 1 : 0) }
            });
        }

        public override void OnAssist(DeathInfo info)
        {
            base.OnAssist(info);
            if (IsOwner)
            {
                SetCustomProperty(PropertyEnum.Assists, GetCustomProperty(PropertyEnum.Assists, 0) + 1);
            }
        }

        public override EndGamePlayerStat GetStats()
        {
            var stat = base.GetStats();
            stat.isBot = true;
            return stat;
        }

        public override void TakeBonus(GameRoom.BonusTypeEnum bonus)
        {
            if (IsOwner)
            {
                // Bonuses are applied only on the owner.
                base.TakeBonus(bonus);
            }
        }

        public override void Service(float delta)
        {
            base.Service(delta);
            if (stateMachine == null || !IsOwner)
            {
                return;
            }
            if (Alive && BodyEffects.HasFlag(BodyEffectEnum.Regen))
            {
                // Regen adds MaxHitPoints * RegenMult per second, capped at the maximum; with 100
                // max and a RegenMult of 0.05 that is 5 per second.
                HitPoints = Mathf.Min(MaxHitPoints, HitPoints + MaxHitPoints * RegenMult * delta);
            }
            // The state machine runs every frame, after regeneration.
            stateMachine.Service();
        }
    }
}
