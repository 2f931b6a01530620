/*
 * Drives the on-screen body of one player: it eases the model toward a target position, fits the
 * damage capsule to the body's height, picks locomotion and aiming animations from the player's
 * moving and shooting vectors, and layers effect materials and particles onto the skin. Create
 * builds the skin and attaches the component, Awake caches prefab data, and Start sets up the
 * animation layers before Update and FixedUpdate run. CheckPositionAnimations derives velocity,
 * the grounded state and the sitting flag, which MaxPlayerSpeed, the landing and jump checks, and
 * death impulses then read. Equip, swap and shoot calls toggle weapon objects, flares and light
 * flashes, and RagdollEnable stops Update's per-frame work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class AvatarBase : MonoBehaviour
	{
		/// <summary>
		/// Smoothed velocity estimated from position steps in CheckPositionAnimations; read by
		/// IsMoving, the landing check, the animation speeds and the death impulse.
		/// </summary>
		private Vector2 currentVelocity;

		/// <summary>
		/// Velocity copied at the moment the avatar touches ground; its y component sets how long
		/// the landing crouch lasts.
		/// </summary>
		private Vector2 groundVelocity;

		/// <summary>
		/// Time.time of the last grounded-to-airborne transition, stamped by the IsGrounded setter.
		/// </summary>
		private float jumpTime;

		/// <summary>
		/// Time.time of the last airborne-to-grounded transition.
		/// </summary>
		private float groundTime;

		private bool isGroundedPrev;

		/// <summary>
		/// Raised by TakeDamage and clamped to 0..0.25, then decayed toward zero every Update.
		/// </summary>
		private float damageStopDuration;

		private Customizator customizator;

		/// <summary>
		/// Together with lastTimePositionChange, updated only when the avatar has moved at least
		/// 0.05 units, so a slow drift builds up into one measured step.
		/// </summary>
		private Vector3 lastPosition;

		private float lastTimePositionChange;

		/// <summary>
		/// Edge flag, so the pin-pull sound and the swap to primary happen once each time a grenade
		/// comes into hand, not every frame.
		/// </summary>
		private bool alreadyPulledRing;

		private GameObject meleeEffectInstance;

		private GameObject shootLightFlash;

		/// <summary>
		/// Rebuilt on each EquipGun; ChangeVisible toggles exactly these renderers.
		/// </summary>
		private List<Renderer> weaponRenderers = new List<Renderer>();

		private WeaponSlotEnum currentActiveSlot;

		/// <summary>
		/// Bit flags for active body effects; UpdateEffects turns them into materials and
		/// particles.
		/// </summary>
		private BodyEffectEnum currentEffects;

		private TimersManager timersManager;

		/// <summary>
		/// Up/front/down clip-name triples used by CheckTargeting to blend aim direction; built in
		/// Start.
		/// </summary>
		private TargetingAnimations PrimaryAnimations;

		private TargetingAnimations GrenadeAnimations;

		public Action<Collider> OnTriggerEnterEvent { get; set; }

		public GamePlayer Player { get; set; }

		public bool IsRagdoll { get; set; }

		public Vector3 TopColliderPoint
		{
			get
			{
				return customizator.TopPoint.transform.position;
			}
		}

		public float HeadColliderRadius
		{
			get
			{
				return 0.3f;
			}
		}

		public bool IsSitting { get; protected set; }

		/// <summary>
		/// Base speed 3.9 scaled by the current weapon's MovementSpeed, then by the speed buff and
		/// the poison penalty. Example: MovementSpeed 0.8 gives 3.12; SpeedUp with Value1 0.25
		/// gives 3.9; Poison with a stat of 0.3 gives 2.73. With no weapon in the current slot it
		/// returns 3.9 and no effect applies.
		/// </summary>
		public float MaxPlayerSpeed
		{
			get
			{
				float speed = 3.9f;
				PlayerWeaponInstance playerWeaponInstance = Player.Weapons[CurrentWeaponSlot];
				if (playerWeaponInstance != null)
				{
					speed *= playerWeaponInstance.Props.MovementSpeed;
					if (BodyEffects.HasFlag(BodyEffectEnum.SpeedUp))
					{
						Character.SpecialSkillData specialSkillData = Player.GetSpecialSkillData(SpecialSkillEnum.SpeedBuff, playerWeaponInstance.Item.StuffWeapon.DamageType);
						if (specialSkillData.Value1 > 0f)
						{
							speed *= 1f + specialSkillData.Value1;
						}
					}
					if (BodyEffects.HasFlag(BodyEffectEnum.Poison))
					{
						speed *= 1f - StuffHolder.Stats.GetFloat("Combat", "Poison_movement_dec");
					}
				}
				return speed;
			}
		}

		public bool IsMoving
		{
			get
			{
				// Half of max speed, e.g. 1.95 at the 3.9 base.
				return currentVelocity.magnitude > MaxPlayerSpeed * 0.5f;
			}
		}

		public Transform Body
		{
			get
			{
				return customizator.Body;
			}
		}

		public float JetpackForce { get; set; }

		public bool IsGrenageInHand { get; set; }

		public Vector2 ShootingVector
		{
			get
			{
				return Player.ShootingVectorSmooth;
			}
		}

		public Vector2 MovingVector
		{
			get
			{
				return Player.MovingVector;
			}
		}

		public Transform LaserRay { get; set; }

		private Vector3 Position { get; set; }

		public BodyEffectEnum BodyEffects
		{
			get
			{
				return currentEffects;
			}
			// Rebuilds visuals only when the flags actually change; SetBodyEffect rebuilds
			// unconditionally.
			set
			{
				if (value != currentEffects)
				{
					currentEffects = value;
					UpdateEffects();
				}
			}
		}

		/// <summary>
		/// True only while a room exists and its game has started; aiming, shooting and the
		/// enemy-team marker depend on it.
		/// </summary>
		private bool IsInActiveRoom
		{
			get
			{
				return Main.Instance.PhotonClient != null && Main.Instance.PhotonClient.CurrentRoom != null && Main.Instance.PhotonClient.CurrentRoom.GameStatus == GameRoom.GameStatusEnum.Started;
			}
		}

		/// <summary>
		/// Time since leaving the ground; only meaningful while airborne.
		/// </summary>
		public float JumpDuration
		{
			get
			{
				return Time.time - jumpTime;
			}
		}

		public float GroundDuration
		{
			get
			{
				return Time.time - groundTime;
			}
		}

		public bool IsGrounded
		{
			get
			{
				return isGroundedPrev;
			}
			// Edge-triggered: the timestamps and the landing velocity are recorded only on a
			// change, so the setter must be assigned every frame, as CheckPositionAnimations does.
			set
			{
				if (isGroundedPrev && !value)
				{
					jumpTime = Time.time;
				}
				if (!isGroundedPrev && value)
				{
					groundTime = Time.time;
					groundVelocity = currentVelocity;
				}
				isGroundedPrev = value;
			}
		}

		/// <summary>
		/// The cast requires the shadow's collider to be a CapsuleCollider, otherwise it throws
		/// InvalidCastException.
		/// </summary>
		private CapsuleCollider DamageCollider
		{
			get
			{
				return (CapsuleCollider)Player.Shadow.Collider;
			}
		}

		private PrefabInfo PrefabInfo { get; set; }

		private Animation Animator
		{
			get
			{
				return PrefabInfo.Animator;
			}
		}

		/// <summary>
		/// X scale of the first child, captured in Awake so that facing flips keep the model's
		/// size, only changing its sign.
		/// </summary>
		private float LocalScaleFactor { get; set; }

		public WeaponSlotEnum CurrentWeaponSlot
		{
			get
			{
				return currentActiveSlot;
			}
		}

		private Renderer TeamMarkerRenderer { get; set; }

		/// <summary>
		/// Builds the skin, attaches this component to it and parks it 1000 units along world
		/// forward; Awake runs inside AddComponent, before customizator is assigned.
		/// </summary>
		public static AvatarBase Create()
		{
			Customizator customizator = Customizator.CreateSkin();
			AvatarBase avatarBase = customizator.gameObject.AddComponent<AvatarBase>();
			avatarBase.customizator = customizator;
			customizator.transform.position = Vector3.forward * 1000f;
			return avatarBase;
		}

		/// <summary>
		/// Requires a first child and a PrefabInfo with an EnemyTeamMarker; PrefabInfo must be
		/// fetched before the marker renderer is read from it.
		/// </summary>
		protected virtual void Awake()
		{
			timersManager = new TimersManager();
			IsRagdoll = false;
			LocalScaleFactor = base.transform.GetChild(0).localScale.x;
			PrefabInfo = GetComponent<PrefabInfo>();
			TeamMarkerRenderer = PrefabInfo.EnemyTeamMarker.GetComponent<Renderer>();
		}

		public void ShowSpawnEffect()
		{
			// Deactivating first makes the reactivation restart the effect even when it was
			// already active.
			PrefabInfo.RespawnEffect.SetActive(false);
			PrefabInfo.RespawnEffect.SetActive(true);
		}

		public void SetBodyEffect(BodyEffectEnum type, bool state)
		{
			// Sets or clears one flag and always rebuilds the visuals.
			currentEffects = currentEffects.SetFlag(type, state);
			UpdateEffects();
		}

		public void ClearEffects()
		{
			currentEffects = BodyEffectEnum.None;
		}

		/// <summary>
		/// Turns off every effect particle, then re-enables those of active effects and rebuilds
		/// each skin renderer's materials as its first material plus the overlays. Godlike, Regen
		/// and Berserk are exclusive in that priority order; Invulnerable, SpeedUp and Poison
		/// stack. Example: enemy in an active room with Godlike and Poison gives [base, enemy team,
		/// godlike, poison].
		/// </summary>
		public void UpdateEffects()
		{
			List<Material> effectMaterials = new List<Material>();
			foreach (EffectHolder effect in PrefabInfo.Effects)
			{
				foreach (GameObject particle in effect.Particles)
				{
					particle.SetActive(false);
				}
			}
			Helper.UpdateActive(PrefabInfo.EnemyTeamMarker, false);
			if (IsInActiveRoom && Player.Team > 0 && Player.Team != Main.Instance.PhotonClient.LocalPlayer.Team)
			{
				effectMaterials.Add(PrefabInfo.EnemyTeamMaterial);
				Helper.UpdateActive(PrefabInfo.EnemyTeamMarker, true);
			}
			if (currentEffects.HasFlag(BodyEffectEnum.Godlike))
			{
				effectMaterials.Add(AddEffectMaterial(BodyEffectEnum.Godlike));
			}
			else if (currentEffects.HasFlag(BodyEffectEnum.Regen))
			{
				effectMaterials.Add(AddEffectMaterial(BodyEffectEnum.Regen));
			}
			else if (currentEffects.HasFlag(BodyEffectEnum.Berserk))
			{
				effectMaterials.Add(AddEffectMaterial(BodyEffectEnum.Berserk));
			}
			if (currentEffects.HasFlag(BodyEffectEnum.Invulnerable))
			{
				effectMaterials.Add(AddEffectMaterial(BodyEffectEnum.Invulnerable));
			}
			if (currentEffects.HasFlag(BodyEffectEnum.SpeedUp))
			{
				effectMaterials.Add(AddEffectMaterial(BodyEffectEnum.SpeedUp));
			}
			if (currentEffects.HasFlag(BodyEffectEnum.Poison))
			{
				effectMaterials.Add(AddEffectMaterial(BodyEffectEnum.Poison));
			}
			foreach (SkinnedMeshRenderer bodySkinRenderer in PrefabInfo.BodySkinRenderers)
			{
				List<Material> materials = new List<Material>();
				// Only the first material is kept, so overlays from the previous rebuild are
				// dropped instead of piling up.
				materials.Add(bodySkinRenderer.material);
				materials.AddRange(effectMaterials);
				bodySkinRenderer.materials = materials.ToArray();
			}
		}

		/// <summary>
		/// Enables the matching effect's particles as a side effect and returns its overlay
		/// material; it throws when PrefabInfo has no holder of that type.
		/// </summary>
		private Material AddEffectMaterial(BodyEffectEnum effectType)
		{
			EffectHolder effectHolder = PrefabInfo.Effects.FirstOrDefault((EffectHolder o) => o.Type == effectType);
			if (effectHolder == null)
			{
				throw new Exception("Fail to AddEffectMaterial for " + effectType);
			}
			foreach (GameObject particle in effectHolder.Particles)
			{
				particle.SetActive(true);
			}
			return effectHolder.EffectMaterial;
		}

		/// <summary>
		/// Aiming and melee clips go to layer 1 in Blend mode so they mix over layer-0 locomotion.
		/// melee_shoot_1 is set twice (speed 3, then 1) and finally moved to layer 2 with recharge,
		/// so it plays over the aim layer; Shoot later overrides its speed.
		/// </summary>
		protected virtual void Start()
		{
			PrimaryAnimations = new TargetingAnimations
			{
				Up = "shoot_up",
				Front = "shoot_front",
				Down = "shoot_down"
			};
			GrenadeAnimations = new TargetingAnimations
			{
				Up = "grenade_up",
				Front = "grenade_front",
				Down = "grenade_down"
			};
			List<string> aimingClips = new List<string>();
			aimingClips.Add("melee_shoot_1");
			aimingClips.AddRange(PrimaryAnimations.GetValues());
			aimingClips.AddRange(GrenadeAnimations.GetValues());
			foreach (string item in aimingClips)
			{
				Animator[item].blendMode = AnimationBlendMode.Blend;
				Animator[item].layer = 1;
				Animator[item].speed = 3f;
			}
			string[] meleeClips = new string[3] { "melee_shoot_1", "melee_idle", "melee_run" };
			foreach (string clip in meleeClips)
			{
				Animator[clip].blendMode = AnimationBlendMode.Blend;
				Animator[clip].layer = 1;
				Animator[clip].speed = 1f;
			}
			Animator["melee_shoot_1"].layer = 2;
			Animator["recharge"].layer = 2;
			Animator["h_start_jump"].speed = 2f;
		}

		public void TakeDamage(DamageTypeEnum type)
		{
			// Each hit adds 0.15 up to 0.25: one hit gives 0.15, a second gives 0.25. The damage
			// type is not used.
			damageStopDuration = Mathf.Clamp(damageStopDuration + 0.15f, 0f, 0.25f);
		}

		/// <summary>
		/// Tints the skin red through the shader color, then clears it 0.05 s later via the timer
		/// keyed "blinkdamage"; the timer only runs while Update services it.
		/// </summary>
		internal void BlinkDamage()
		{
			SetPlayerColor(new Color32(byte.MaxValue, 50, 50, 150));
			timersManager.AddUniqueTask("blinkdamage", 0.05f, delegate
			{
				SetPlayerColor(Color.clear);
			});
		}

		private void SetPlayerColor(Color color)
		{
			foreach (SkinnedMeshRenderer bodySkinRenderer in PrefabInfo.BodySkinRenderers)
			{
				bodySkinRenderer.material.SetColor("_ovewrcol", color);
			}
		}

		/// <summary>
		/// Keeps the primary aim blend current every physics step, without checking IsRagdoll.
		/// </summary>
		private void FixedUpdate()
		{
			CheckTargetingSafe(PrimaryAnimations);
		}

		protected virtual void Update()
		{
			// While ragdolled, none of the positioning, collider, animation or timer work below
			// runs.
			if (IsRagdoll)
			{
				return;
			}
			// Exponential ease toward Position: at 60 fps each frame covers about a third of the
			// remaining distance.
			base.transform.position = Vector3.Lerp(base.transform.position, Position, Time.deltaTime * 20f);
			float height = Vector3.Distance(base.transform.position, TopColliderPoint);
			// NaN or zero height would break the capsule, so it falls back to 1.
			if (float.IsNaN(height) || height == 0f)
			{
				height = 1f;
			}
			// Centering at half height keeps the capsule bottom at the root, e.g. height 1.8 gives
			// center 0.9.
			DamageCollider.center = new Vector3(0f, height / 2f, 0f);
			DamageCollider.height = height;
			foreach (Jetpack jetpack in PrefabInfo.Jetpacks)
			{
				jetpack.SetPower(JetpackForce * 2f);
			}
			CheckPositionAnimations();
			if (LaserRay != null)
			{
				// Points the ray along the aim and mirrors it for leftward aim; with x exactly 0
				// the previous scale is kept.
				LaserRay.rotation = Quaternion.FromToRotation(Vector3.right, ShootingVector);
				if (ShootingVector.x > 0f)
				{
					Helper.UpdateLocalScale(LaserRay, Vector3.one);
				}
				if (ShootingVector.x < 0f)
				{
					Helper.UpdateLocalScale(LaserRay, -Vector3.one);
				}
			}
			// Rising edge of grenade-in-hand: plays the pin sound once and shows the primary
			// weapon.
			if (IsGrenageInHand && !alreadyPulledRing)
			{
				alreadyPulledRing = true;
				SoundManager.PlayWorldSoundByName(customizator.RagdollHead.gameObject, "pin_pull");
				SwapGun(WeaponSlotEnum.Primary);
			}
			if (!IsGrenageInHand)
			{
				alreadyPulledRing = false;
			}
			// Decays toward zero at a rate of about three per second.
			damageStopDuration = Mathf.Lerp(damageStopDuration, 0f, Time.deltaTime * 3f);
			timersManager.Service();
		}

		/// <summary>
		/// With instant false only the target changes and Update eases the model there.
		/// </summary>
		public void SetLocalPosition(Vector3 pos, bool instant = true)
		{
			Position = pos;
			if (instant)
			{
				base.transform.position = pos;
			}
		}

		/// <summary>
		/// Aims only in a started room with clips loaded; exceptions are logged, not rethrown, so
		/// one bad frame does not stop the caller.
		/// </summary>
		private void CheckTargetingSafe(TargetingAnimations t)
		{
			try
			{
				if (IsInActiveRoom && Animator != null && base.transform != null && Animator.GetClipCount() != 0)
				{
					CheckTargeting(t);
				}
			}
			catch (NullReferenceException ex)
			{
				Debug.LogWarningFormat("{0}\r\n{1}\r\nAnimator.GetClipCount() {2}", ex.Message, ex.StackTrace, Animator.GetClipCount());
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Flips the model to face the aim side, then splits aim weight between up, front and down
		/// clips by the angle inside its 90° quadrant. Vector2.Angle is unsigned (0–180), so
		/// down-aims also yield positive angles. Melee skips the blend after the flip.
		/// </summary>
		private void CheckTargeting(TargetingAnimations t)
		{
			if (ShootingVector.x < 0f)
			{
				Helper.UpdateLocalScale(base.transform.GetChild(0), -Vector3.one * LocalScaleFactor);
				base.transform.GetChild(0).eulerAngles = new Vector3(0f, 66.8f, 180f);
			}
			if (ShootingVector.x > 0f)
			{
				Helper.UpdateLocalScale(base.transform.GetChild(0), Vector3.one * LocalScaleFactor);
				base.transform.GetChild(0).eulerAngles = new Vector3(0f, 107f, 0f);
			}
			// Keeps clip speeds on the aim layer in step before the weights change.
			Animator.SyncLayer(1);
			if (currentActiveSlot == WeaponSlotEnum.Melee)
			{
				return;
			}
			float angle = Vector2.Angle(Vector2.right, ShootingVector);
			// Example: aim (1, 1) gives 45°, fraction 0.5, so up and front each weigh 0.5; aim
			// (-0.5, 0.866) gives 120°, fraction 0.333, so up weighs 0.667 and front 0.333.
			float quadrantFraction = angle % 90f / 90f;
			// Components within ±0.001 count as zero, so near-axis aims take the pure-axis
			// branches.
			float deadZone = 0.001f;
			if (ShootingVector.x > deadZone)
			{
				if (ShootingVector.y > deadZone)
				{
					Animator.Blend(t.Up, quadrantFraction);
					Animator.Blend(t.Front, 1f - quadrantFraction);
					Animator[t.Down].weight = 0f;
				}
				else if (ShootingVector.y < -deadZone)
				{
					Animator[t.Up].weight = 0f;
					Animator.Blend(t.Front, 1f - quadrantFraction);
					Animator.Blend(t.Down, quadrantFraction);
				}
				else
				{
					Animator[t.Up].weight = 0f;
					Animator.Blend(t.Front, 1f - quadrantFraction);
					Animator[t.Down].weight = 0f;
				}
			}
			else if (ShootingVector.x < -deadZone)
			{
				if (ShootingVector.y > deadZone)
				{
					Animator.Blend(t.Up, 1f - quadrantFraction);
					Animator.Blend(t.Front, quadrantFraction);
					Animator[t.Down].weight = 0f;
				}
				else if (ShootingVector.y < -deadZone)
				{
					Animator[t.Up].weight = 0f;
					Animator.Blend(t.Front, quadrantFraction);
					Animator.Blend(t.Down, 1f - quadrantFraction);
				}
				else
				{
					Animator[t.Up].weight = 0f;
					// Straight left is 180°, and 180 % 90 gives fraction 0, so the formula would
					// zero the front clip; it is set to 1 explicitly.
					Animator.Blend(t.Front, 1f);
					Animator[t.Down].weight = 0f;
				}
			}
			else if (ShootingVector.y > deadZone)
			{
				Animator.Blend(t.Up, 1f);
				Animator[t.Front].weight = 0f;
				Animator[t.Down].weight = 0f;
			}
			else if (ShootingVector.y < -deadZone)
			{
				Animator[t.Up].weight = 0f;
				Animator[t.Front].weight = 0f;
				Animator.Blend(t.Down, 1f);
			}
			else
			{
				Animator[t.Up].weight = 0f;
				Animator.Blend(t.Front, 1f);
				Animator[t.Down].weight = 0f;
			}
		}

		/// <summary>
		/// Hides or shows the body, damage collider, jetpacks and the last-equipped weapon's
		/// renderers; the team marker is left as is.
		/// </summary>
		public void ChangeVisible(bool isVisible)
		{
			DamageCollider.enabled = isVisible;
			foreach (Renderer renderer in PrefabInfo.BodySkinRenderers)
			{
				Helper.UpdateEnabled(renderer, isVisible);
			}
			foreach (Jetpack jetpack in PrefabInfo.Jetpacks)
			{
				jetpack.gameObject.SetActive(isVisible);
			}
			weaponRenderers.ForEach(delegate(Renderer o)
			{
				o.enabled = isVisible;
			});
		}

		public void EquipNewArmor(ArmorItem item)
		{
			customizator.EquipNewArmor(item);
		}

		/// <summary>
		/// Replaces the weapon renderer list with every renderer under the new weapon's parent, so
		/// ChangeVisible only reaches that hierarchy.
		/// </summary>
		public WeaponPrefabInfo EquipGun(WeaponItem weapon)
		{
			WeaponPrefabInfo weaponPrefabInfo = customizator.EquipGun(weapon);
			UpdateFlares(weaponPrefabInfo, weapon);
			weaponRenderers = new List<Renderer>();
			weaponRenderers.AddRange(weaponPrefabInfo.transform.parent.GetComponentsInChildren<Renderer>());
			return weaponPrefabInfo;
		}

		public void SwapGun(WeaponSlotEnum slot)
		{
			// Without an animator, player or weapon map nothing happens, not even the slot change.
			if (Animator != null && Player != null && Player.Weapons != null)
			{
				if (slot != WeaponSlotEnum.Melee)
				{
					Animator.Stop("melee_shoot_1");
					Animator.Stop("melee_idle");
					Animator.Stop("melee_run");
				}
				if (meleeEffectInstance != null)
				{
					meleeEffectInstance.gameObject.SetActive(slot == WeaponSlotEnum.Melee);
				}

                // Switching to the grenade leaves weapon objects as they are, so the previously
                // shown weapon stays visible.
                if (slot != WeaponSlotEnum.Grenade)
                {
                    foreach (KeyValuePair<WeaponSlotEnum, PlayerWeaponInstance> weapon in Player.Weapons)
                    {
                        if (weapon.Value == null || weapon.Value.Info.gameObject == null)
                        {
                            continue;
                        }
                        weapon.Value.Info.gameObject.SetActive(weapon.Key == slot);
                    }
                }
                currentActiveSlot = slot;
			}
		}

		/// <summary>
		/// Melee weapons get a fresh swipe effect attached to a fixed bone path; other weapons
		/// reuse one lazily loaded shoot flash, re-parented to the weapon. Locally owned sniper or
		/// launcher guns get a laser ray. The weapon's Rigidbody is removed and the primary flares
		/// are hidden.
		/// </summary>
		protected void UpdateFlares(WeaponPrefabInfo info, WeaponItem item)
		{
			if (item.StuffWeapon.DamageType == DamageTypeEnum.Melee)
			{
				UnityEngine.Object.Destroy(meleeEffectInstance);
				// A non-melee info throws InvalidCastException here; a null info stays null and
				// skips the effect.
				MeleePrefabInfo meleePrefabInfo = (MeleePrefabInfo)info;
				if (meleePrefabInfo != null && meleePrefabInfo.SwipePrefab != null)
				{
					meleeEffectInstance = UnityEngine.Object.Instantiate(meleePrefabInfo.SwipePrefab);
					meleeEffectInstance.transform.parent = base.transform.Find("radical_model/zero/bedro/flat");
					meleeEffectInstance.transform.localRotation = Quaternion.identity;
					meleeEffectInstance.transform.localPosition = Vector3.zero;
					meleeEffectInstance.transform.localScale = Vector3.one;
					meleePrefabInfo.EffectInstance = meleeEffectInstance;
					meleePrefabInfo.SetDuration(0f);
				}
			}
			else
			{
				if (shootLightFlash == null)
				{
					shootLightFlash = UnityEngine.Object.Instantiate(Resources.Load("Effects/projectors/shoot_flash_prefab")) as GameObject;
				}
				shootLightFlash.SetActive(false);
				if (info != null)
				{
					shootLightFlash.transform.SetParentClear(info.transform);
				}
			}
			if (item.StuffWeapon.DamageType == DamageTypeEnum.Sniper || item.StuffWeapon.DamageType == DamageTypeEnum.Launcher)
			{
				if (Player.IsLocal)
				{
					AddRayToGun((GunPrefabInfo)info);
				}
			}
			if (info != null)
			{
				UnityEngine.Object.Destroy(info.GetComponent<Rigidbody>());
			}
			HideGunFlares();
		}

		/// <summary>
		/// Positions the ray at the gun's laser anchor; rotation is reset because Update re-aims it
		/// every frame.
		/// </summary>
		private void AddRayToGun(GunPrefabInfo info)
		{
			LaserRay = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Effects/ray/prefab")).transform;
			LaserRay.parent = info.transform;
			LaserRay.localScale = Vector3.one;
			LaserRay.localPosition = info.LaserRay.localPosition;
			LaserRay.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		}

		/// <summary>
		/// Returns early outside a started room or without a valid weapon. SwapGun runs first, so
		/// the shooting weapon is shown and the slot is set before the slot-specific animation.
		/// Grenade throws stop both aim clip sets and re-blend the grenade set.
		/// </summary>
		public virtual void Shoot(ShootInfo info)
		{
			if (!IsInActiveRoom || Animator == null)
			{
				return;
			}
			if (Player == null || Player.Weapons[info.WeaponSlot] == null || Player.Weapons[info.WeaponSlot].Info == null)
			{
				return;
			}
			SwapGun(info.WeaponSlot);
			if (info.WeaponSlot == WeaponSlotEnum.Grenade)
			{
				PrimaryAnimations.GetValues().ForEach(delegate(string o)
				{
					Animator.Stop(o);
				});
				GrenadeAnimations.GetValues().ForEach(delegate(string o)
				{
					Animator.Stop(o);
				});
				CheckTargetingSafe(GrenadeAnimations);
			}
			if (info.WeaponSlot == WeaponSlotEnum.Melee)
			{
				// Swing speed is 0.6 divided by the cooldown, e.g. cooldown 0.5 gives 1.2; a zero
				// cooldown falls back to 0.6 and logs an error.
				float actualCooldown = Player.GetActualCooldown(info.WeaponSlot);
				if (actualCooldown == 0f)
				{
					Animator["melee_shoot_1"].speed = 0.6f;
					Debug.LogErrorFormat("Divide by zero (actual cooldown zero) for {0:s}", info.WeaponSlot.ToString());
				}
				else
				{
					Animator["melee_shoot_1"].speed = 0.6f / Player.GetActualCooldown(info.WeaponSlot);
				}
				(Player.Weapons[info.WeaponSlot].Info as MeleePrefabInfo).SetDuration(Player.GetActualCooldown(info.WeaponSlot));
				// Stopping first makes the cross-fade restart the swing from its start even when
				// it is already playing.
				Animator.Stop("melee_shoot_1");
				Animator.CrossFade("melee_shoot_1", 0.15f);
			}
			if (info.WeaponSlot == WeaponSlotEnum.Primary)
			{
				PrimaryAnimations.GetValues().ForEach(delegate(string o)
				{
					Animator.Stop(o);
				});
				CheckTargetingSafe(PrimaryAnimations);
				ShowGunFlare();
				if (shootLightFlash != null)
				{
					shootLightFlash.transform.SetParentClear(Player.Weapons[info.WeaponSlot].Info.transform);
					// The flash goes at shot position plus direction, at fixed z 4; toggling it
					// off and on restarts it.
					shootLightFlash.transform.position = new Vector3(info.Direction.x + info.Position.x, info.Direction.y + info.Position.y, 4f);
					shootLightFlash.GetComponent<ProjectorBehaviour>().FixScaleParent = base.transform.GetChild(0);
					shootLightFlash.SetActive(false);
					shootLightFlash.SetActive(true);
				}
			}
		}

		private void ShowGunFlare()
		{
			if (Player == null || Player.Weapons == null || Player.Weapons[WeaponSlotEnum.Primary] == null || Player.Weapons[WeaponSlotEnum.Primary].Info == null)
			{
				return;
			}
			// Lights one random flare (Random.Range with ints excludes the max, so any index),
			// then hides all after 0.1 s through the timer serviced in Update.
			GunPrefabInfo gunPrefabInfo = Player.Weapons[WeaponSlotEnum.Primary].Info as GunPrefabInfo;
			if (gunPrefabInfo != null && gunPrefabInfo.flares.Length > 0)
			{
				gunPrefabInfo.flares[UnityEngine.Random.Range(0, gunPrefabInfo.flares.Length)].enabled = true;
				timersManager.AddTask(0.1f, HideGunFlares);
			}
		}

		private void HideGunFlares()
		{
			if (Player != null && Player.Weapons[WeaponSlotEnum.Primary] != null && Player.Weapons[WeaponSlotEnum.Primary].Info != null)
			{
				HideGunFlares(Player.Weapons[WeaponSlotEnum.Primary].Info);
			}
		}

		private void HideGunFlares(WeaponPrefabInfo info)
		{
			// Only gun prefabs have flares; other weapon types are ignored.
			if (info != null && info is GunPrefabInfo && (info as GunPrefabInfo).gameObject != null)
			{
				foreach (Renderer renderer in (info as GunPrefabInfo).flares)
				{
					renderer.enabled = false;
				}
			}
		}

		/// <summary>
		/// Ray from 0.5 above the root down 1 unit, so ground up to 0.5 below the feet counts as
		/// grounded. Velocity is the step since the last recorded move divided by the time since
		/// then, smoothed. Small moves return early, so the step builds up until it passes 0.05.
		/// </summary>
		protected virtual void CheckPositionAnimations()
		{
			IsGrounded = Physics.Raycast(new Ray(base.transform.position + Vector3.up * 0.5f, Vector3.down), 1f, Helper.GetLayerMask(LayerEnum.Level));
			Vector3 targetPosition = new Vector3(Position.x, Position.y, 0f);
			Vector3 step = targetPosition - lastPosition;
			currentVelocity = Vector3.Lerp(currentVelocity, step / (Time.time - lastTimePositionChange), Time.deltaTime * 3f);
			if (Vector3.Distance(targetPosition, lastPosition) < 0.05f)
			{
				// After 0.1 s without a recorded move, and unless rising in the air, settle into
				// sit (stick below -0.7) or idle.
				if (Time.time - lastTimePositionChange > 0.1f && (MovingVector.y <= 0f || IsGrounded))
				{
					if (MovingVector.y < -0.7f)
					{
						UpdateSitting(true);
						Animator.CrossFade("sit", 0.15f);
					}
					else
					{
						UpdateSitting(false);
						Animator.CrossFade("idle", 0.15f);
					}
					if (currentActiveSlot == WeaponSlotEnum.Melee)
					{
						Animator.CrossFade("melee_idle", 0.15f);
					}
				}
				return;
			}
			float speedX = Mathf.Abs(currentVelocity.x);
			bool isForward = true;
			// Moving against the facing side plays the backward clip variants.
			if ((ShootingVector.x < 0f && step.x > 0f) || (ShootingVector.x > 0f && step.x < 0f))
			{
				isForward = false;
			}
			float crossfadeLength = 0.15f;
			// Landing speed maps to a crouch of up to 0.2 s: vy -5 or faster gives 1 and 0.2 s,
			// -2.5 gives 0.1 s, zero or upward gives no crouch.
			float groundFallthru = Mathf.Clamp01(groundVelocity.y / -5f);
			bool isLanding = GroundDuration < groundFallthru * 0.2f;
			if (isLanding)
			{
				speedX *= 0.5f;
			}
			if (IsGrounded)
			{
				// Bands at base speed 3.9: below 0.39 idle or sit, below 2.73 walk or creep, else
				// run or creep. Example: speed 2 plays walk at 1.5; speed 3.9 plays run at 0.975.
				if (speedX < MaxPlayerSpeed * 0.1f)
				{
					if (MovingVector.y < -0.7f || isLanding)
					{
						UpdateSitting(true);
						Animator.CrossFade("sit", crossfadeLength);
					}
					else
					{
						UpdateSitting(false);
						Animator.CrossFade("idle", crossfadeLength);
						if (currentActiveSlot == WeaponSlotEnum.Melee)
						{
							Animator.CrossFade("melee_idle", crossfadeLength);
						}
					}
				}
				else if (speedX < MaxPlayerSpeed * 0.7f || isLanding)
				{
					if (MovingVector.y < -0.7f || isLanding)
					{
						UpdateSitting(true);
						if (isForward)
						{
							Animator.CrossFade("sit_creep", crossfadeLength);
							Animator["sit_creep"].speed = speedX * 0.75f;
						}
						else
						{
							Animator.CrossFade("sit_creep_back", crossfadeLength);
							Animator["sit_creep_back"].speed = speedX * 0.75f;
						}
					}
					else
					{
						UpdateSitting(false);
						if (isForward)
						{
							Animator.CrossFade("walk", crossfadeLength);
							Animator["walk"].speed = speedX * 0.75f;
						}
						else
						{
							Animator.CrossFade("walk_back", crossfadeLength);
							Animator["walk_back"].speed = speedX * 0.75f;
						}
					}
				}
				else if (MovingVector.y < -0.7f || isLanding)
				{
					UpdateSitting(true);
					if (isForward)
					{
						Animator.CrossFade("sit_creep", crossfadeLength);
						Animator["sit_creep"].speed = speedX * 0.75f;
					}
					else
					{
						Animator.CrossFade("sit_creep_back", crossfadeLength);
						Animator["sit_creep_back"].speed = speedX * 0.75f;
					}
				}
				else
				{
					UpdateSitting(false);
					if (isForward)
					{
						Animator.CrossFade("run", crossfadeLength);
						Animator["run"].speed = speedX * 0.25f;
						if (currentActiveSlot == WeaponSlotEnum.Melee)
						{
							Animator.Play("melee_run");
							Animator["melee_run"].speed = speedX * 0.25f;
						}
					}
					else
					{
						Animator.CrossFade("run_back", crossfadeLength);
						Animator["run_back"].speed = speedX * 0.25f;
					}
				}
			}
			else
			{
				UpdateSitting(false);
				// Early in a jump while pushing up over 0.5 the jump start plays; otherwise fly
				// with jetpack thrust, else fall.
				if (JumpDuration < 0.3f && MovingVector.y > 0.5f)
				{
					Animator.CrossFade("h_start_jump", 0f);
				}
				else if (JetpackForce > 0f)
				{
					Animator.CrossFade("fly", 0.5f);
				}
				else
				{
					Animator.CrossFade("h_fall", 0.3f);
				}
			}
			// Recorded only after a real move, which keeps the accumulating step and the elapsed
			// time measured from the same point.
			lastTimePositionChange = Time.time;
			lastPosition = targetPosition;
		}

		/// <summary>
		/// Returns true only when the sitting state actually changed.
		/// </summary>
		private bool UpdateSitting(bool isSit)
		{
			if (IsSitting == isSit)
			{
				return false;
			}
			IsSitting = isSit;
			return true;
		}

		/// <summary>
		/// Explosive kills pick Beef 20% of the time, else WeakBones; headshots pick Decapitation
		/// 20%, else RocketHead; disabled blood forces Default. The impulse is the normalized
		/// direction times 5 plus the current velocity, e.g. direction (1,0,0) and velocity (2,1)
		/// give (7,1,0). Explosive types apply an explosion force of 8 with radius 30 instead.
		/// </summary>
		public void DieAnimationStart(DamageTypeEnum mode, bool headshot, Vector3 direction, BasePlayer killer, BasePlayer victim)
		{
			RagdollTypeEnum ragdoll = RagdollTypeEnum.Default;
			bool isExplosive = mode == DamageTypeEnum.HandGrenade || mode == DamageTypeEnum.Launcher;
			if (isExplosive)
			{
				if (UnityEngine.Random.value < 0.2f)
				{
					ragdoll = RagdollTypeEnum.Beef;
				}
				else
				{
					ragdoll = RagdollTypeEnum.WeakBones;
				}
			}
			else if (headshot)
			{
				if (UnityEngine.Random.value < 0.2f)
				{
					ragdoll = RagdollTypeEnum.Decapitation;
				}
				else
				{
					ragdoll = RagdollTypeEnum.RocketHead;
				}
			}
			if (!Options.IsBloodEnabled)
			{
				ragdoll = RagdollTypeEnum.Default;
			}
			RagdollEnable(true, ragdoll);
			Vector3 impulse = direction.normalized * 5f + new Vector3(currentVelocity.x, currentVelocity.y, 0f);
			if (ragdoll == RagdollTypeEnum.RocketHead)
			{
				customizator.RagdollHead.GetComponent<Rigidbody>().AddForce(impulse, ForceMode.VelocityChange);
			}
			Rigidbody[] rigidbodies = customizator.RagdollInstance.GetComponentsInChildren<Rigidbody>(true);
			foreach (Rigidbody rigidbody in rigidbodies)
			{
				if (Helper.IsExplosiveDamageType(mode))
				{
					rigidbody.AddExplosionForce(8f, direction, 30f, 0f, ForceMode.VelocityChange);
				}
				else
				{
					rigidbody.AddForce(impulse, ForceMode.VelocityChange);
				}
			}
		}

		private void OnTriggerEnter(Collider collider)
		{
			if (OnTriggerEnterEvent != null)
			{
				OnTriggerEnterEvent(collider);
			}
		}

		/// <summary>
		/// Enabling hides flares, the team marker and the damage collider, and sets IsRagdoll,
		/// which halts Update; disabling restores the marker and collider. With applyToCustomizator
		/// false only this local state changes, not the skin.
		/// </summary>
		public virtual void RagdollEnable(bool enable, RagdollTypeEnum type = RagdollTypeEnum.Default, bool applyToCustomizator = true)
		{
			if (enable)
			{
				HideGunFlares();
			}
			Helper.UpdateEnabled(TeamMarkerRenderer, !enable);
			DamageCollider.enabled = !enable;
			IsRagdoll = enable;
			if (applyToCustomizator)
			{
				customizator.RagdollSwap(enable, type);
			}
		}
	}
}
