/*
 * Represents a networked player whose team, score, skills, armor and body effects are read from or
 * written to custom properties and mirrored onto an avatar game object. Init creates the avatar
 * and its DamageBody, caches properties and equips armor. OnRespawn re-equips weapons and places
 * the avatar, and Service moves it toward the smoothed position each tick. TakeDamage spawns the
 * flesh effect and, for a local damager, records headshot and damage actions. Shots go through the
 * slot's weapon instance, melee is delayed by part of its cooldown, and an explosive belt fires a
 * pooled charge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class GamePlayer : BasePlayer
	{
		/// <summary>
		/// Every armor slot and every actual weapon slot gets a null entry, so later lookups by
		/// slot find a key and only need a null check.
		/// </summary>
		protected internal GamePlayer (string name, int actorID, bool isLocal, Hashtable actorProperties) : base(name, actorID, isLocal, actorProperties)
		{
			this.Armors = new Dictionary<ArmorSlotEnum, ArmorItem> ();
			this.Weapons = new Dictionary<WeaponSlotEnum, PlayerWeaponInstance> ();
			
			foreach (var item in Helper.GetEnumValues<ArmorSlotEnum>()) {
				this.Armors.Add(item, null);
			}
			
			foreach (var item in Helper.GetActualWeaponSlots()) {
				this.Weapons.Add(item, null);
			}
		}

		internal virtual float Advantage {
			get {
				return GetCustomProperty<float> ("ADV", 0);
			}
		}

		internal virtual float Difficulty {
			get {
				return GetCustomProperty<float> ("DIF", 0);
			}
		}
		
		public virtual int Level
		{
			get {
				return GetCustomProperty<int>("LVL", 0);
			}
		}
		
		public virtual int KillStreak
		{
			get {
				return GetCustomProperty<int>("MKS", 0);
			}
		}

		internal virtual SpecialSkillDataDictionary SpecialSkills {
			get {
				return GetCustomProperty<SpecialSkillDataDictionary> ("SSKILL", null);
			}
		}

		/// <summary>
		/// A read that sees a new value stamps LastChangeScoreTime with Time.time, so the stamp is
		/// the time of the first read after a change. prewScore starts at -1, so the first read
		/// counts as a change.
		/// </summary>
		public virtual int Score
		{
			get {
				int score = GetCustomProperty<int>("S", 0);

				if (prewScore != score) {
					prewScore = score;
					LastChangeScoreTime = Time.time;
				}

				return score;
			}
		}

		protected int prewScore = -1;

		public float LastChangeScoreTime {
			get;
			protected set;
		}
		
		public virtual bool IsBot
		{
			get {
                // A negative actor ID marks a bot.
                return ID < 0; 
			}
		}

		private AvatarBase attachedAvatar;
		private int maxHealth;
		/// <summary>
		/// Set to the DamageBody that Init adds to the avatar, which links the avatar's collider
		/// back to this player.
		/// </summary>
		internal DamageBody Shadow { get; set; }
		public AvatarBase AttachedAvatar
		{
			get {
				return attachedAvatar;
			}
			protected set {
				attachedAvatar = value;
			}
		}
		
		public Dictionary<WeaponSlotEnum, PlayerWeaponInstance> Weapons { get; private set; }
		public Dictionary<ArmorSlotEnum, ArmorItem> Armors { get; private set; }

		/// <summary>
		/// Returns null when there is no avatar or the avatar's current slot holds no weapon.
		/// </summary>
		public StuffWeapon CurrentWeaponStuff
		{
			get {
				if (  Weapons != null
				   && AttachedAvatar != null
				   && Weapons[AttachedAvatar.CurrentWeaponSlot] != null)
				{
					return Weapons[AttachedAvatar.CurrentWeaponSlot].Item.StuffWeapon;
				}
				
				return null;
			}
		}
		
		/// <summary>
		/// In team deathmatch, points are sorted by x, and team 1 draws from the leftmost minCount
		/// while team 2 draws from the rightmost. With 5 points minCount is min(2, 5/2) = 2, and
		/// with 3 points it is 1. Any other team value leaves the point at zero. Other modes pick
		/// randomly among points farther than 3 units from every player, or among all points when
		/// none qualify.
		/// </summary>
		protected Vector2 GetRespawnPoint()
		{
			var point = Vector2.zero;
			
			if (Team > 0 && Main.Instance.PhotonClient.CurrentRoom.GameType == GameTypeEnum.TeamDeathmatch) {
				var respawnPointsInOrder = DalriVex.FlatArmy2.Level.Instance.respawnPoints.OrderBy(v => v.x);
				int minCount = Mathf.Min(2, respawnPointsInOrder.Count() / 2);
				var teamBPointsMax = respawnPointsInOrder.Take(minCount);
				var teamAPointsMax = respawnPointsInOrder.Reverse().Take(minCount);
				
				if (Team == 1) {
					// Ordering by a random value shuffles the candidates, and First takes one of
					// them.
					point = teamBPointsMax.OrderBy(o => UnityEngine.Random.value).First();
				}
				else if (Team == 2) {
					point = teamAPointsMax.OrderBy(o => UnityEngine.Random.value).First();
				}
			}
			else {
				var players = Main.Instance.PhotonClient.Players;
				
				var points = DalriVex.FlatArmy2.Level.Instance.respawnPoints.Where(o => players.All(p => Vector2.Distance(o, p.Position) > 3)).ToArray();
				
				if (points.Count() == 0) {
					points = DalriVex.FlatArmy2.Level.Instance.respawnPoints;
				}
				
				// Random spawn
				point = points[UnityEngine.Random.Range(0, points.Length)];
			}
			
			return point;
		}
		
		/// <summary>
		/// Berserk divides the cooldown by BerserkPower: a cooldown of 0.6 with a power of 2 gives
		/// 0.3.
		/// </summary>
		public virtual float GetActualCooldown(WeaponSlotEnum slot) {
			float cooldown = Weapons[slot].Props.Cooldown;

			if (LibExtentions.HasFlag(BodyEffects, BodyEffectEnum.Berserk)) {
				return cooldown / BerserkPower;
			}

			return cooldown;
		}
		
		/// <summary>
		/// The avatar must exist before SetAvatarArmors runs, because equipping armor goes through
		/// AttachedAvatar.
		/// </summary>
		protected void Init()
		{
			AttachedAvatar = AvatarBase.Create();
			AttachedAvatar.OnTriggerEnterEvent = OnTriggerEnter;
			AttachedAvatar.Player = this;
			GameObject = AttachedAvatar.gameObject;
			GameObject.name = "Player_" + ID.ToString();
			Shadow = AttachedAvatar.gameObject.AddComponent<DamageBody>();
			Shadow.Player = this;
			CacheProperties();
			SetAvatarArmors();
			AttachedAvatar.RagdollEnable(false, RagdollTypeEnum.Default);
			AttachedAvatar.RagdollEnable(true, RagdollTypeEnum.Default, false);
			UnityEngine.Debug.LogFormat("{0} INIT", this.ToString());
		}
		
		/// <summary>
		/// Plays only the pickup sound here, without applying the bonus. The collect sound plays
		/// only in a CollectRoom, and bonus types not listed play nothing.
		/// </summary>
		protected virtual void OnTriggerEnter(Collider collider)
		{
			if (collider.tag == "bonus") {
				var bonus = collider.GetComponent<MapPickupBonus>().bonusType;
				if (bonus == GameRoom.BonusTypeEnum.Medkit || bonus == GameRoom.BonusTypeEnum.Regeneration) {
					if (bonus == GameRoom.BonusTypeEnum.Regeneration) {
						SoundManager.PlayWorldSoundByName(AttachedAvatar.gameObject, "powerup_tonal_01", 0.5f);
					}
					else {
						SoundManager.PlayWorldSoundByName(AttachedAvatar.gameObject, "bonus_take", 1.0f);
					}
				}
				else if (bonus == GameRoom.BonusTypeEnum.Berserk) {
					SoundManager.PlayWorldSoundByName(AttachedAvatar.gameObject, "powerup_tonal_02", 0.5f);
				}
				else if (bonus == GameRoom.BonusTypeEnum.Grenades) {
					SoundManager.PlayWorldSoundByName(AttachedAvatar.gameObject, "weaponequip", 1.0f);
				}
				else if ((bonus == GameRoom.BonusTypeEnum.Collect) && RoomReference is CollectRoom) {
					SoundManager.PlayWorldSoundByName(AttachedAvatar.gameObject, "weaponequip", 1.0f);
				}
			}
		}

		/// <summary>
		/// Matches on both skill type and damage type and gives FirstOrDefault's default when none
		/// matches. Without a skill dictionary it returns a new empty SpecialSkillData.
		/// </summary>
		public SpecialSkillData GetSpecialSkillData (SpecialSkillEnum skillType, DamageTypeEnum damageType) {
			if (SpecialSkills != null) {
				return SpecialSkills.Values.FirstOrDefault (o => o.Type == skillType && o.DamageType == damageType);
			}
			
			return new SpecialSkillData ();
		}
		
		/// <summary>
		/// Returns a skill only when SkillIsActive reports it, and a new empty SpecialSkillData
		/// otherwise.
		/// </summary>
		public SpecialSkillData GetSpecialSkillData (SpecialSkillEnum skillType) {
			if (SpecialSkills != null && SpecialSkills.SkillIsActive (skillType)) {
				return SpecialSkills [skillType];
			}
			
			return new SpecialSkillData ();
		}

		protected void SetAvatarArmors()
		{
			foreach (var item in Helper.GetEnumValues<ArmorSlotEnum>()) {
				Armors [item] = UpdateArmorSlot(item);
			}
		}
		
		/// <summary>
		/// Equipping happens here as a side effect, so the avatar must already exist.
		/// </summary>
		private ArmorItem UpdateArmorSlot(ArmorSlotEnum slot)
		{
			var item = GetCustomProperty<ArmorItem> (PropertyEnum.Armor(slot), null);
			
			if (item != null) {
				AttachedAvatar.EquipNewArmor(item);
				return item;
			} else {
				return null;
			}
		}
		
		/// <summary>
		/// A null table reads each slot from this player's own custom properties, while a given
		/// table such as a respawn payload is read instead. The avatar then switches to the primary
		/// slot.
		/// </summary>
		protected void UpdateAvatarWeapons(Hashtable weapons)
		{
			foreach (var slot in Helper.GetActualWeaponSlots()) {
				if (weapons == null) {
					Weapons [slot] = UpdateWeaponSlot(slot);
				}
				else {
					Weapons [slot] = UpdateWeaponSlotFromHT(slot, weapons);
				}
			}
			
			if (AttachedAvatar != null)
				AttachedAvatar.SwapGun(WeaponSlotEnum.Primary);
		}
		
		/// <summary>
		/// Returns null when the slot has no item or no avatar is attached, and the props may be
		/// null.
		/// </summary>
		private PlayerWeaponInstance UpdateWeaponSlot(WeaponSlotEnum slot)
		{
			var item = GetCustomProperty<WeaponItem> (PropertyEnum.Weapon(slot), null);
			var props = GetCustomProperty<StuffWeapon.Props> (PropertyEnum.WeaponProps(slot), null);

			if (item != null && AttachedAvatar != null) {
				var weaponInstance = new PlayerWeaponInstance ();
				weaponInstance.Item = item;
				weaponInstance.Info = AttachedAvatar.EquipGun(item);
				weaponInstance.Props = props;
				return weaponInstance;
			}
			return null;
		}
		
		private PlayerWeaponInstance UpdateWeaponSlotFromHT(WeaponSlotEnum slot, Hashtable props)
		{
			object itemObject = null;
			// A missing or null weapon entry gives null. When the weapon is present, its
			// WeaponProps key is cast directly, so it must be present too.
			if( props.TryGetValue(PropertyEnum.Weapon(slot), out itemObject) && itemObject != null )
			{
				WeaponItem item = itemObject as WeaponItem;
				
				var weaponInstance = new PlayerWeaponInstance ();
				weaponInstance.Item = item;
				weaponInstance.Info = AttachedAvatar.EquipGun(item);
				weaponInstance.Props = (StuffWeapon.Props)props[PropertyEnum.WeaponProps(slot)];
				return weaponInstance;
			}
			return null;
		}
		
		protected override void CacheProperties()
		{
			base.CacheProperties();
			maxHealth = GetCustomProperty<int>("MH", 0);
			int newTeam = GetCustomProperty<int>("T", 0);
			
			// Avatar effects are refreshed only when the team value actually changes.
			if (newTeam != Team) {
				Team = newTeam;
				
				if (AttachedAvatar != null) {
					AttachedAvatar.UpdateEffects();
				}
			}
		}
		
		public override void OnDie(DeathInfo info)
		{
			base.OnDie(info);

			if (AttachedAvatar != null && info != null) {
				AttachedAvatar.DieAnimationStart(info.DamageType, info.BodyPart == BodyPartEnum.Head, info.Direction, info.Killer, info.Victim);
			}
		}
		
		/// <summary>
		/// The poison lasts the attacker's Poisoning Value1 for this damage type, so a Value1 of 3
		/// passes 3 as the duration to AddBodyEffect.
		/// </summary>
		protected void CheckAndAddPoisonEffect (BasePlayer damager, DamageTypeEnum damageType)
		{
			if (damager is GamePlayer) {
				var attacker = damager as GamePlayer;
				var skill = attacker.GetSpecialSkillData(SpecialSkillEnum.Poisoning, damageType);
				
				if (skill.Value1 > 0) {
					AddBodyEffect(BodyEffectEnum.Poison, skill.Value1);
				}
			}
		}

		public override void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType, int StuffWeaponId, DamageHitInfo damageInfo)
		{
			base.TakeDamage(damager, direction, damage, damageType, StuffWeaponId, damageInfo);
			
			Vector2 pos = Position;

			// The effect sits at the player's position plus the local hit point, pushed 0.3 units
			// along the shot direction.
			EffectPool.CreateFleshHit(new Vector3(pos.x, this.Position.y) + damageInfo.LocalPoint + (damageInfo.Velocity.normalized * 0.3f), damageInfo.Velocity.normalized, damageInfo.PlayerEffectPrefab);
			
			// Only a local damager scales damage here, and the scaled value feeds just the
			// recorded actions, since the base call already received the raw damage.
			if (damager is LocalPlayer) {
				this.AttachedAvatar.BlinkDamage();
				
				var localDamager = damager as LocalPlayer;
				BodyPartEnum bodyPart = BodyPartEnum.Unknown;

				if (damageType == DamageTypeEnum.Rifle || damageType == DamageTypeEnum.Shotgun || damageType ==  DamageTypeEnum.Sniper) {
					// A hit counts as a headshot when its world point lies within
					// HeadColliderRadius of the avatar's TopColliderPoint.
					bool isHead = Vector3.Distance(damageInfo.LocalPoint + AttachedAvatar.transform.position, AttachedAvatar.TopColliderPoint) < this.AttachedAvatar.HeadColliderRadius;

					if (isHead) {
						bodyPart = BodyPartEnum.Head;
					}
				}

				if (damageType == DamageTypeEnum.Accident || damageType == DamageTypeEnum.HandGrenade) {
					// These damage types carry a fraction of max health: 0.2 against an "MH" of
					// 100 records 20.
					damage *= maxHealth;
				}
				else if (damage > 0.0f && bodyPart == BodyPartEnum.Head ) {
					damage *= StuffHolder.Stats.HeadshotMultiplier;
					localDamager.AddWeaponAction (ActionTypeEnum.Headshot, StuffWeaponId, 1f);
				}
				localDamager.AddWeaponAction (ActionTypeEnum.HurtPeople, StuffWeaponId, damage);
			}
		}
		
		/// <summary>
		/// Damage as the owner of the victim takes it: accident, hand grenade and void zone damage
		/// is a fraction of max health (0.1 of 150 takes 15), and a head hit of a bullet weapon is
		/// multiplied by the headshot multiplier.
		/// </summary>
		protected float GetActualDamage(float damage, DamageTypeEnum damageType, DamageHitInfo damageInfo, float maxHitPoints, out BodyPartEnum bodyPart)
		{
			bodyPart = BodyPartEnum.Unknown;
			if (damageType == DamageTypeEnum.Accident || damageType == DamageTypeEnum.HandGrenade || damageType == DamageTypeEnum.VoidZone) {
				return damage * maxHitPoints;
			}
			if ((damageType == DamageTypeEnum.Rifle || damageType == DamageTypeEnum.Shotgun || damageType == DamageTypeEnum.Sniper) && AttachedAvatar != null
			    && Vector3.Distance(damageInfo.LocalPoint + AttachedAvatar.transform.position, AttachedAvatar.TopColliderPoint) < AttachedAvatar.HeadColliderRadius) {
				bodyPart = BodyPartEnum.Head;
				return damage * StuffHolder.Stats.HeadshotMultiplier;
			}
			return damage;
		}

		/// <summary>
		/// Berserk and regeneration from pickups last 10 seconds.
		/// </summary>
		private const float BonusEffectDuration = 10f;

		/// <summary>
		/// Kept by the device that owns the player (the local player, a bot on the master).
		/// </summary>
		public float HitPoints { get; protected set; }

		public virtual float MaxHitPoints { get; set; }

		public int Grenades { get; set; }

		/// <summary>
		/// A map pickup reached by this player: medkit heals fully, a grenade pickup adds one
		/// grenade, berserk and regeneration last BonusEffectDuration seconds, and a collect item
		/// scores one in a collect match.
		/// </summary>
		public virtual void TakeBonus(GameRoom.BonusTypeEnum bonus)
		{
			switch (bonus)
			{
				case GameRoom.BonusTypeEnum.Medkit:
					HitPoints = MaxHitPoints;
					break;
				case GameRoom.BonusTypeEnum.Grenades:
				case GameRoom.BonusTypeEnum.ClusterGrenade:
					// A cluster grenade pickup also adds one ordinary grenade.
					Grenades++;
					break;
				case GameRoom.BonusTypeEnum.Berserk:
					AddBodyEffect(BodyEffectEnum.Berserk, BonusEffectDuration);
					break;
				case GameRoom.BonusTypeEnum.Regeneration:
					AddBodyEffect(BodyEffectEnum.Regen, BonusEffectDuration);
					break;
				case GameRoom.BonusTypeEnum.Collect:
					if (CurrentRoom is CollectRoom)
					{
						// The score is published through the custom properties, starting from the
						// value the Score getter reads now.
						SetCustomProperty(PropertyEnum.Score, Score + 1);
					}
					break;
			}
		}

		/// <summary>
		/// The effect turns on immediately, and its end is scheduled under a task key built from
		/// the effect's integer value, so each effect type has its own named end task.
		/// </summary>
		public virtual void AddBodyEffect (BodyEffectEnum effect, float duration)
		{
			SetBodyEffectStatus(effect, true);
			
			timersManager.AddUniqueTask("end_body_effect_" + (int)effect, duration, () => {
				SetBodyEffectStatus(effect, false);
			});
		}
		
		/// <summary>
		/// With no avatar the effect is not applied. Otherwise the avatar's whole effect set is
		/// published as the "BE" property.
		/// </summary>
		protected virtual void SetBodyEffectStatus (BodyEffectEnum effect, bool status)
		{
			if (  AttachedAvatar == null )
			{
				UnityEngine.Debug.LogError("Trying set effect not in game. it cant't be applied.");
				return;
			}

			AttachedAvatar.SetBodyEffect(effect, status);
			SetCustomProperty("BE", (int)AttachedAvatar.BodyEffects);
		}
		
		/// <summary>
		/// Wraps one key and value in a Hashtable for SetCustomProperties.
		/// </summary>
		protected void SetCustomProperty (string key, object value)
		{
			Hashtable properties = new Hashtable ();
			properties [key] = value;
			SetCustomProperties (properties, null, false);
		}
		
		/// <summary>
		/// Weapons are re-equipped before the avatar is placed instantly, the ragdoll is turned off
		/// and the spawn effect is shown.
		/// </summary>
		public override void OnRespawn(Vector2 pos, Hashtable weapons)
		{
			base.OnRespawn(pos, weapons);
			
			if (AttachedAvatar != null) {
				this.UpdateAvatarWeapons(weapons);
				AttachedAvatar.SetLocalPosition((Vector3)pos, true);
				AttachedAvatar.RagdollEnable(false);
				AttachedAvatar.ShowSpawnEffect();
			}
			else {
				Debug.LogError("[GamePlayer] Recived OnRespawn from not inited player");
			}
		}

		public virtual EndGamePlayerStat GetStats()
		{
			// Kills, assists, deaths, ELO and the favourite weapon come from custom properties,
			// while killstreak and headshots are fixed at 0 and isBot at false.
			var stat = new EndGamePlayerStat()
			{
				nickname = NickName,
				scorePersonal = Score,
				scoreChangeTime = LastChangeScoreTime,
				isBot = false,
				team = Team,
				elo = GetCustomProperty<float?> ("ELO", null),
				kills = GetCustomProperty<int> ("kll", 0),
				assists = GetCustomProperty<int> ("ass", 0),
				deaths = GetCustomProperty<int> ("dth", 0),
                favoriteWeaponInfo = GetCustomProperty<int[]> ("FVWPN", new int[] { }),
				killstreak = 0,
				headshots = 0,
				pid = GetCustomProperty<string> ("PID", "-1")
			};
			
			// The avatar icon is taken from the headgear only when one is equipped.
			if (Armors != null && Armors [ArmorSlotEnum.Headgear] != null) {
				stat.avatar = Armors [ArmorSlotEnum.Headgear].Icon;
			}

			return stat;
		}
		
		public override void OnLeaveRoom()
		{
			if (AttachedAvatar != null) {
				UnityEngine.Object.Destroy(AttachedAvatar.gameObject);
			}
		}
		
		public override void Service(float delta)
		{
			base.Service(delta);
			if (AttachedAvatar!=null)
			{
				Vector3 oldPosition = AttachedAvatar.transform.localPosition;

				// dy is the vertical part of the unit vector from the smoothed target to the
				// avatar. A target straight above gives -1, so the jetpack force is 1, while a
				// target below or a grounded avatar gives 0.
				float dy = (oldPosition - new Vector3(PositionSmooth.x, PositionSmooth.y, AttachedAvatar.transform.localPosition.z)).normalized.y;
				
				if (AttachedAvatar.IsGrounded)
					dy = 0;
				
				AttachedAvatar.JetpackForce = Mathf.Clamp01(-dy);

				AttachedAvatar.SetLocalPosition((Vector3)PositionSmooth, instant:false);
				
				AttachedAvatar.IsGrenageInHand = this.IsGrenadeInHand;
				AttachedAvatar.BodyEffects = this.BodyEffects;
			}
		}
		
		public override void OnShoot(ShootInfo info)
		{
			if (AttachedAvatar == null) {
				Debug.LogWarning("Recved Shoot from not inited player");
				return;
			}
			
			if (info.WeaponSlot == WeaponSlotEnum.ExplosiveBelt) {
				// An explosive belt bypasses the avatar's shot and fires pooled charge 1002 with
				// the grenade slot's weapon instance.
				var bullet = BulletPool.Instance.GetFreeBullet<ExplosiveBeltCharge> (1002);
				bullet.Set (info, this, Weapons [WeaponSlotEnum.Grenade]);
				return;
			}
			
			this.ShootingVector = info.Direction;

			// The avatar plays its shot before the slot is checked, so an empty slot still
			// animates.
			AttachedAvatar.Shoot(info);
			
			var weapon = Weapons[info.WeaponSlot];
			if (weapon == null) {
				return;
			}
			
			if (info.WeaponSlot == WeaponSlotEnum.Melee) {
				float meleeCooldown = GetActualCooldown(info.WeaponSlot);
				// The melee direction snaps to straight left or right, and the hit lands after 30%
				// of the cooldown: a 0.5 s cooldown lands it after 0.15 s.
				info.Direction = info.Direction.x < 0 ? new Vector2 (-1, 0) : new Vector2 (1, 0);

				timersManager.AddTask(meleeCooldown * 0.3f, () => {
					weapon.Info.Shoot(info, this, weapon);
				});
			}
			else {
				weapon.Info.Shoot(info, this, weapon);
			}
		}
	}
}
