/*
 * Represents the player on this device in a match. On joining a room it publishes level, team,
 * counters, max health and equipped gear as custom properties, then creates the Soul that steers
 * it. Its hit points drop only here: TakeDamage records who hurt it and when, and at zero sends
 * Die with the killer and assisters. DoRespawn reads the weapon properties published in
 * OnJoinRoom, so OnJoinRoom must run first; it restores health, clip and grenades, clears the
 * damage record and sends Respawn. The kill, death and assist handlers update the published
 * counters, and GetStats gathers the match totals.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using ExitGames.Client.Photon;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The player of this device. It publishes its equipment and counters as custom properties,
    /// keeps its own hit points, and sends its Die and Respawn events; Soul drives it.
    /// </summary>
    public class LocalPlayer : GamePlayer
    {
        /// <summary>
        /// A player who hurt this one within this many seconds before its death is an assister.
        /// </summary>
        private const float AssistTime = 10f;

        /// <summary>
        /// A new tracker is made on every OnJoinRoom, so a reference taken from ActionsTrackerInst
        /// earlier still points at the previous match's tracker.
        /// </summary>
        private ActionsTracker actionsTracker = new ActionsTracker();
        /// <summary>
        /// Maps each other player to the Time.time of its latest hit on this one. It is cleared on
        /// respawn, so only hits during the current life can make an assister.
        /// </summary>
        private readonly Dictionary<BasePlayer, float> lastDamageTime = new Dictionary<BasePlayer, float>();
        private Soul soul;
        // Charges fired, and the indices of those that hit a player.
        private int chargesFired;
        /// <summary>
        /// A set, so an index reported twice counts as one hit. For example, with 10 charges fired
        /// and indices 2, 5, 5 reported, GetStats gives 2 hits and 8 misses.
        /// </summary>
        private readonly HashSet<int> chargesHit = new HashSet<int>();
        private int bestKillStreak;

        public LocalPlayer()
            : base(string.Empty, -1, true, null)
        {
        }

        public ActionsTracker ActionsTrackerInst
        {
            get { return actionsTracker; }
        }

        public override float MaxHitPoints
        {
            // Reads the published MaxHealth property, so it is 0 until OnJoinRoom has set it.
            get { return GetCustomProperty(PropertyEnum.MaxHealth, 0); }
        }

        public int CurrentAmmo { get; private set; }

        public float GlobalDamageMod
        {
            get { return 1f; }
        }

        public override bool Alive
        {
            get { return base.Alive; }
            // The setter only publishes the Alive property; the getter returns whatever base.Alive
            // reports.
            set { SetCustomProperty(PropertyEnum.Alive, value); }
        }

        public override bool Invulnerable
        {
            get { return base.Invulnerable; }
            set { SetBodyEffectStatus(BodyEffectEnum.Invulnerable, value); }
        }

        /// <summary>
        /// Publishes level, team, max health and the equipped items, builds the avatar and the
        /// Soul that steers it. In a team game the player joins the smaller team (team 1 on a tie).
        /// </summary>
        public override void OnJoinRoom()
        {
            var data = CharacterData.Instance;
            var team = 0;
            // Outside team game types the team stays 0.
            if (Helper.IsTeamGametype(CurrentRoom.GameType))
            {
                var others = CurrentRoom.GamePlayers.Where(p => p != this).ToList();
                // This player is left out of the count. With 2 others on team 1 and 3 on team 2, 2
                // <= 3 gives team 1; with 3 and 2 it gives team 2.
                team = others.Count(p => p.Team == 1) <= others.Count(p => p.Team == 2) ? 1 : 2;
            }
            var props = new Hashtable
            {
                { PropertyEnum.Level, (int)data.Info.Level },
                { PropertyEnum.PID, data.Info.pid },
                { PropertyEnum.Elo, (float)data.Info.Rating.Elo },
                { PropertyEnum.Team, team },
                { PropertyEnum.Alive, false },
                { PropertyEnum.Score, 0 },
                { PropertyEnum.Kills, 0 },
                { PropertyEnum.Deaths, 0 },
                { PropertyEnum.Assists, 0 },
                { PropertyEnum.KillStreak, 0 },
            };
            // The level term counts from level 1. Base 100, 10 per level and level 5 give 100 + 10
            // * 4 = 140, and each equipped armour piece then adds its MaxHealth value.
            float maxHealth = StuffHolder.Stats.MaxHealth + StuffHolder.Stats.MaxHealthPerLevel * ((int)data.Info.Level - 1);
            foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
            {
                var armor = data.ArmoryInfo.GetEquippedArmor(slot);
                if (armor != null)
                {
                    props[PropertyEnum.Armor(slot)] = armor;
                    maxHealth += armor.GetArmorPropsFull()[EquipPropsEnum.MaxHealth];
                }
            }
            // The cast to int drops any fraction of the summed health.
            props[PropertyEnum.MaxHealth] = (int)maxHealth;
            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                var weapon = data.ArmoryInfo.GetEquippedWeapon(slot);
                if (weapon != null)
                {
                    props[PropertyEnum.Weapon(slot)] = weapon;
                    props[PropertyEnum.WeaponProps(slot)] = weapon.GetWeaponPropsFull();
                }
            }
            SetCustomProperties(props);
            // Resets the per-match shot and streak counters, because the same LocalPlayer object
            // carries over between rooms.
            chargesFired = bestKillStreak = 0;
            chargesHit.Clear();
            actionsTracker = new ActionsTracker();

            Init();
            // A new Soul is instantiated on every join and bound back to this player.
            soul = Object.Instantiate(ResourceHolder.Instance.SoulPrefab).GetComponent<Soul>();
            soul.Player = this;
        }

        /// <summary>
        /// Comes back at a respawn point with full health, a full clip and the grenades of the
        /// grenade slot. Nothing happens while alive, or before the match has started.
        /// </summary>
        public void DoRespawn()
        {
            // The checks stop a second respawn while alive, a respawn before the match has
            // started, and a respawn with no level loaded, since a spawn point comes from Level.
            if (Alive || CurrentRoom == null || CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started || DalriVex.FlatArmy2.Level.Instance == null)
            {
                return;
            }
            HitPoints = MaxHitPoints;
            lastDamageTime.Clear();
            var weapons = new Hashtable();
            foreach (var slot in Helper.GetActualWeaponSlots())
            {
                // Only slots with published weapon props go into the respawn message, so an empty
                // slot sends nothing.
                var props = GetCustomProperty<StuffWeapon.Props>(PropertyEnum.WeaponProps(slot), null);
                if (props != null)
                {
                    weapons[PropertyEnum.Weapon(slot)] = CustomProperties[PropertyEnum.Weapon(slot)];
                    weapons[PropertyEnum.WeaponProps(slot)] = props;
                }
            }
            var primary = weapons[PropertyEnum.WeaponProps(WeaponSlotEnum.Primary)] as StuffWeapon.Props;
            var grenade = weapons[PropertyEnum.WeaponProps(WeaponSlotEnum.Grenade)] as StuffWeapon.Props;
            // With no primary weapon the clip is 0; with no grenade slot the grenade count is 0.
            ChangeClipCount(primary != null ? (int)primary.ClipSize : 0);
            Grenades = grenade != null ? (int)grenade.ClipSize : 0;
            Main.Instance.Data.Set(StickerButtonControl.GetEnabledDataname(StickerType.Grenade), Grenades > 0);

            // Alive is set only after Respawn is sent, because a living player is ignored by the
            // guard at the top of this method.
            Main.Instance.PhotonClient.SendRespawn(GetRespawnPoint(), weapons);
            Alive = true;
        }

        public override void OnRespawn(Vector2 pos, Hashtable weapons)
        {
            base.OnRespawn(pos, weapons);
            if (soul != null)
            {
                // Moves the Soul to the spawn position so the controller and the player start in
                // the same place.
                soul.transform.position = pos;
                soul.RefreshGun();
            }
        }

        public void ChangeClipCount(int count)
        {
            CurrentAmmo = count;
        }

        public void ReloadClip()
        {
            var weapon = Weapons[WeaponSlotEnum.Primary];
            ChangeClipCount(weapon != null ? (int)weapon.Props.ClipSize : 0);
        }

        public void AddAchievement(string id)
        {
            SGStoreGameServices.UnlockAchievement(id);
        }

        public void AddWeaponAction(ActionTypeEnum type, int stuffWeaponId, float value)
        {
            actionsTracker.AddAction(type, stuffWeaponId, value);
        }

        public int AddChargeIndex(WeaponSlotEnum slot)
        {
            // Post-increment, so the first charge gets index 0, and chargesFired counts every
            // charge issued.
            return chargesFired++;
        }

        public void RemoveChargeIndex(int index, WeaponSlotEnum slot)
        {
            chargesHit.Add(index);
        }

        /// <summary>
        /// Only this device lowers the local player's hit points. At zero it sends Die: the
        /// damager is the killer, and the others who hurt it within AssistTime are assisters.
        /// </summary>
        public override void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType, int StuffWeaponId, DamageHitInfo damageInfo)
        {
            // The base call runs even when the damage is then ignored for a dead or invulnerable
            // player.
            base.TakeDamage(damager, direction, damage, damageType, StuffWeaponId, damageInfo);
            if (!Alive || Invulnerable)
            {
                return;
            }
            BodyPartEnum bodyPart;
            // The body part comes back through the out parameter and is recorded in the DeathInfo
            // if this hit kills.
            damage = GetActualDamage(damage, damageType, damageInfo, MaxHitPoints, out bodyPart);
            actionsTracker.AddAction(ActionTypeEnum.DamageTaken, -1, damage);
            if (damager != null && damager != this)
            {
                lastDamageTime[damager] = Time.time;
            }
            HitPoints -= damage;
            // Exactly 0 counts as death. At 30 hit points, 30 damage leaves 0 and the code goes on
            // to send Die.
            if (HitPoints > 0)
            {
                return;
            }
            // Assisters leave out the killer. With AssistTime 10, a hit at t=100 before a death at
            // t=109 counts, but a hit before a death at t=111 does not.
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
            // Clearing Alive before sending makes later hits return early, so only one Die message
            // is sent per life.
            Alive = false;
            Main.Instance.PhotonClient.SendDie(info);
        }

        public override void OnDie(DeathInfo info)
        {
            base.OnDie(info);
            // Deaths goes up by one and the published kill streak goes back to 0.
            SetCustomProperties(new Hashtable
            {
                { PropertyEnum.Alive, false },
                { PropertyEnum.Deaths, GetCustomProperty(PropertyEnum.Deaths, 0) + 1 },
                { PropertyEnum.KillStreak, 0 }
            });
            Main.Send("show_killer_banner_info", this, info);
            // The respawn process starts 3 seconds after death.
            timersManager.AddTask(3f, () => Main.Send("start_respawn_process", this));
        }

        /// <summary>
        /// A kill adds to kills and the kill streak, and to the score where kills give score.
        /// </summary>
        public override void OnKill(DeathInfo info)
        {
            base.OnKill(info);
            var streak = KillStreak + 1;
            // The best streak is kept locally because the published KillStreak returns to 0 on
            // each death.
            bestKillStreak = Mathf.Max(bestKillStreak, streak);
            SetCustomProperties(new Hashtable
            {
                { PropertyEnum.Kills, GetCustomProperty(PropertyEnum.Kills, 0) + 1 },
                { PropertyEnum.KillStreak, streak },
                { PropertyEnum.Score, Score + (CurrentRoom.IsKillsGiveScore ? 1 : 0) }
            });
            var victimName = info.Victim != null ? info.Victim.NickName : string.Empty;
            Main.Send("combat_kill_strike", this, streak, victimName);
            if (info.BodyPart == BodyPartEnum.Head)
            {
                Main.Send("combat_kill_event", this, KillBannerControl.CombatEventEnum.Headshot, victimName);
            }
        }

        /// <summary>
        /// The match's best kill streak, head hits, and charges that hit or missed a player.
        /// </summary>
        public override EndGamePlayerStat GetStats()
        {
            var stat = base.GetStats();
            float headshots;
            // TryGetValue leaves headshots at 0 when no headshot was recorded.
            actionsTracker.GetTotalActions().TryGetValue(ActionTypeEnum.Headshot, out headshots);
            stat.headshots = (int)headshots;
            stat.killstreak = bestKillStreak;
            stat.shootHits = chargesHit.Count;
            stat.shootMiss = chargesFired - chargesHit.Count;
            return stat;
        }

        public override void OnAssist(DeathInfo info)
        {
            base.OnAssist(info);
            SetCustomProperty(PropertyEnum.Assists, GetCustomProperty(PropertyEnum.Assists, 0) + 1);
        }

        /// <summary>
        /// A grenade pickup also turns the grenade button on.
        /// </summary>
        public override void TakeBonus(GameRoom.BonusTypeEnum bonus)
        {
            base.TakeBonus(bonus);
            if (bonus == GameRoom.BonusTypeEnum.Grenades || bonus == GameRoom.BonusTypeEnum.ClusterGrenade)
            {
                Main.Instance.Data.Set(StickerButtonControl.GetEnabledDataname(StickerType.Grenade), true);
            }
        }

        /// <summary>
        /// Regeneration restores RegenMult of max health per second.
        /// </summary>
        public override void Service(float delta)
        {
            base.Service(delta);
            if (Alive && BodyEffects.HasFlag(BodyEffectEnum.Regen))
            {
                // Regeneration is scaled by delta and capped at max health. With max 200,
                // RegenMult 0.05 and delta 0.5, a player gains 5 hit points per tick.
                HitPoints = Mathf.Min(MaxHitPoints, HitPoints + MaxHitPoints * RegenMult * delta);
            }
        }
    }
}
