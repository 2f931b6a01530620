/*
 * Drives the local player's character each frame from stick input. It picks an aim direction,
 * moves a CharacterController with its own gravity and jetpack-style jump, and turns stick use
 * into primary shots, melee hits, grenade throws and reloads. Per-slot cooldowns in timeToShot and
 * the reloadTime countdown both tick down in Update and gate these actions. GetRecoilAngle
 * supplies both the random spread of each primary shot and the on-screen scatter cone. Rifle shots
 * are queued in shootToSend and leave with the next position message from SendMove, while other
 * shots are sent at once. Awake caches the input, timer and accuracy settings and publishes
 * Instance, so it must run before any action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2
{
    public class Soul : MonoBehaviour
    {
        #region static

        /// <summary>
        /// Set in Awake to the most recently awoken Soul and not cleared on destroy.
        /// </summary>
        public static Soul Instance { get; private set; }

        #endregion

        #region public

        /// <summary>
        /// Assigned from outside; Update and every action dereference it without a null check, so
        /// it must be set before the first frame.
        /// </summary>
        public LocalPlayer Player { get; set; }

        /// <summary>
        /// The last non-zero aim direction, kept while every stick is idle, so melee and the next
        /// position message keep using the previous direction.
        /// </summary>
        public Vector2 ShootingVector { get; private set; }

        /// <summary>
        /// Zero while the moving stick is not held, so walking, jumping and jump support stop as
        /// soon as it is released.
        /// </summary>
        public Vector2 InputMovingVector { get { return InputMovingState ? inputControl.Vectors[StickerType.Moving] : Vector2.zero; } }
        public Vector2 InputShootingVector { get { return inputControl.Vectors[StickerType.Shooting]; } }
        public Vector2 InputGrenadeVector { get { return inputControl.Vectors[StickerType.Grenade]; } }

        public bool InputMovingState { get { return inputControl.States[StickerType.Moving]; } }
        public bool InputMeleeState { get { return inputControl.States[StickerType.Melee]; } }
        public bool InputReloadState { get { return inputControl.States[StickerType.Reload]; } }
        public bool InputShootingState { get { return inputControl.States[StickerType.Shooting]; } }
        public bool InputGrenadeState { get { return inputControl.States[StickerType.Grenade]; } }

        public bool IsSniping { get; private set; }

        public bool IsGunOnCooldown(WeaponSlotEnum type) { return timeToShot[type] > 0; }

        public bool IsReloading { get { return reloadTime > 0; } }

        public bool CanMove { get; set; }

        #endregion

        #region private

        /// <summary>
        /// Looked up on every access, so it follows whatever client Main currently holds and may be
        /// null.
        /// </summary>
        private Client Client { get { return Main.Instance.PhotonClient; } }

        /// <summary>
        /// Edge detector for the grenade stick, so the pin-pull sound plays only on the first frame
        /// it is held.
        /// </summary>
        private bool alreadyPulledRing;

        private float reloadTime;
        /// <summary>
        /// Rifle spread build-up from 0 to 1; each rifle shot raises it and Update drains it while
        /// the primary cooldown is zero.
        /// </summary>
        private float recoilProgress;

        /// <summary>
        /// Direction of the last primary shot after spread, kept between shots.
        /// </summary>
        private Vector2 recoilVector = Vector2.right;

        /// <summary>
        /// Downward speed that grows by 12 per second in the air, up to 15, and resets to 0 on
        /// landing.
        /// </summary>
        private float gravity;
        /// <summary>
        /// Upward speed set to 9 when a jump starts and eased toward 0 every frame.
        /// </summary>
        private float jumpStr;
        /// <summary>
        /// Extra lift of gravity / 2.5 while a jump is active and the stick is held above 0.4.
        /// </summary>
        private float jumpSupport;

        private CharacterController controller;
        /// <summary>
        /// Set when a jump starts; landing with it still set awards an achievement.
        /// </summary>
        private bool isTopJump;

        #endregion

        #region inner

        public class PositionState
        {
            public Vector2 position;
            public Vector2 inputMove;
            public Vector2 inputShoot;
            public float time;
        }

        #endregion

        #region input

        private InGameInputControl inputControl;
        TimersManager timerManager;
        /// <summary>
        /// A rifle shot waiting to ride along with the next SendMove; it is not sent while
        /// SendMove's conditions fail.
        /// </summary>
        ShootInfo shootToSend;
        private ScatterAngleControl scatterControl;

        #endregion

        #region settings

        /// <summary>
        /// Accuracy settings read in Awake; each min/max pair is interpolated by weapon accuracy,
        /// from the max at accuracy 0 to the min at accuracy 1.
        /// </summary>
        protected float rifleAngleMax;
        protected float rifleAngleMin;
        protected float rifleCoolingTime;
        protected float sniperAngleMin;
        protected float sniperAngleMax;
        protected float shotgunAngleMin;
        protected float shotgunAngleMax;

        #endregion

        #region unity

        protected void Awake()
        {
            scatterControl = GetComponentInChildren<ScatterAngleControl>();
            scatterControl.Angle = 0;

            // Service is called at the top of every Update, and the delayed SilenceHit round in
            // ShootAction is added to this manager.
            timerManager = new TimersManager(this);

            Instance = this;
            CanMove = true;
            controller = GetComponent<CharacterController>();
            inputControl = InGameInputControl.Instance;
            // In the macOS editor, actions fire when a stick is released instead of pressed;
            // OnDestroy unsubscribes from both events, so either choice is undone.
            if (Application.platform == RuntimePlatform.OSXEditor)
                inputControl.OnEndAction += OnInputAction;
            else
                inputControl.OnStartAction += OnInputAction;

            rifleCoolingTime = StuffHolder.Stats.GetFloat("Accuracy", "RifleCoolingTime");
            rifleAngleMax = StuffHolder.Stats.GetFloat("Accuracy", "Rifle Angle Max");
            rifleAngleMin = StuffHolder.Stats.GetFloat("Accuracy", "Rifle Angle Min");
            sniperAngleMin = StuffHolder.Stats.GetFloat("Accuracy", "Sniper Angle min");
            sniperAngleMax = StuffHolder.Stats.GetFloat("Accuracy", "SniperAngle Max");
            shotgunAngleMin = StuffHolder.Stats.GetFloat("Accuracy", "Shotgun Angle Min");
            shotgunAngleMax = StuffHolder.Stats.GetFloat("Accuracy", "Shotgun Angle Max");

            // The keys are copied with ToList before writing, so the loop does not enumerate the
            // dictionary it is changing.
            foreach (var item in timeToShot.Keys.ToList())
            {
                timeToShot[item] = 0;
            }
        }

        /// <summary>
        /// Seconds of cooldown left per slot; a slot can act only when its value is zero. Update
        /// subtracts the frame time and clamps to 0..100.
        /// </summary>
        private Dictionary<WeaponSlotEnum, float> timeToShot = new Dictionary<WeaponSlotEnum, float>()
        {
            {WeaponSlotEnum.Grenade,0},
            {WeaponSlotEnum.Melee,0},
            {WeaponSlotEnum.Primary,0},
        };

        private void OnDestroy()
        {
            inputControl.OnEndAction -= OnInputAction;
            inputControl.OnStartAction -= OnInputAction;
        }

        /// <summary>
        /// Sends position, move and aim vectors, the grenade-stick state and any queued rifle shot;
        /// nothing is sent while dead, without an avatar or while ragdolled.
        /// </summary>
        [TimersManager.Timer(0.05f, false)]
        private void SendMove()
        {
            if (Client != null && transform != null && Player != null && Player.Alive && Player.AttachedAvatar != null && !Player.AttachedAvatar.IsRagdoll)
            {
                Client.SendPosition(transform.localPosition, InputMovingVector, ShootingVector, InputGrenadeState, shootToSend, null);
                // Cleared after sending, so a queued shot is not repeated in the next message.
                shootToSend = null;
            }
        }

        /// <summary>
        /// Only the shooting and grenade sticks act here, on the press itself; holding a stick for
        /// auto-fire is handled in Update.
        /// </summary>
        private void OnInputAction(StickerType type, Vector2 dir)
        {
            if (type == StickerType.Shooting)
            {
                ShootAction(dir);
            }
            if (type == StickerType.Grenade)
            {
                GrenadeThrow(dir);
            }
        }

        private float GetActualAccuracy()
        {
            var weapon = Player.Weapons[WeaponSlotEnum.Primary];

            // Clamped so out-of-range accuracy stats still give a 0..1 interpolation factor.
            return Mathf.Clamp01(weapon.Props.Accuracy);
        }

        /// <summary>
        /// Returns the spread angle in degrees, as Quaternion.Euler uses it in ShootAction. For
        /// example, a standing rifle with accuracy 0.5, max 10, min 2 and recoilProgress 0.5 gives
        /// Lerp 6, then 6 × 0.5 = 3, then 3 × (1 − 0.5) = 1.5.
        /// </summary>
        private float GetRecoilAngle()
        {
            PlayerWeaponInstance primaryWeapon = Player.Weapons[WeaponSlotEnum.Primary];

            var accuracy = GetActualAccuracy();

            var mul = 1f;
            // Crouching divides the spread by CrouchAccuracyMultiplier × (1 + CrouchAccuracy); for
            // example, 2 and 0.25 give mul = 0.4. The shotgun case does not use mul.
            if (Player.AttachedAvatar.IsSitting)
            {
                var crAccMul = StuffHolder.Stats.CrouchAccuracyMultiplier;
                mul = 1f / (crAccMul * (1 + primaryWeapon.Props.CrouchAccuracy));
            }

            var baseSpreadAngle = 0f;
            // Rifle spread grows with recoilProgress, so a rifle shot after full cooling has none.
            // Shotgun, sniper and launcher spread depends only on accuracy, and any other damage
            // type gets 0.
            switch (primaryWeapon.Item.StuffWeapon.DamageType)
            {
                case DamageTypeEnum.Rifle:
                    var rifScale = Mathf.Lerp(rifleAngleMax, rifleAngleMin, accuracy);
                    baseSpreadAngle = recoilProgress * rifScale * mul;
                    break;
                case DamageTypeEnum.Shotgun:
                    baseSpreadAngle = Mathf.Lerp(shotgunAngleMax, shotgunAngleMin, accuracy);
                    break;
                case DamageTypeEnum.Sniper:
                case DamageTypeEnum.Launcher:
                    var snpScale = Mathf.Lerp(sniperAngleMax, sniperAngleMin, accuracy);
                    baseSpreadAngle = snpScale * mul;
                    break;
            }

            // Accuracy is applied a second time here, so accuracy 1 gives zero spread for every
            // weapon type.
            baseSpreadAngle *= Mathf.Clamp01(1 - primaryWeapon.Props.Accuracy);

            return baseSpreadAngle;

        }

		private void ShootAction(Vector2 shootVector)
        {
            // Shooting is possible only while connected and inside a started room.
            if (Client == null || Client.State == ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected ||
               Client.CurrentRoom == null ||
               Client.CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started)
                return;

            // Stick deflections shorter than about 0.32 (squared length 0.1) do not fire.
            if (shootVector.sqrMagnitude < 0.1f) return;
            var weapon = Player.Weapons[WeaponSlotEnum.Primary];
            if (!Player.Alive || Player.CurrentAmmo <= 0 || timeToShot[WeaponSlotEnum.Primary] > 0 || weapon == null)
            {
                return;
            }

            // Firing the primary starts the cooldown on every slot that holds a weapon, so melee
            // and grenade are blocked for their own cooldowns too.
            foreach (var key in timeToShot.Keys.Where(k => Player.Weapons[k] != null).ToList())
            {
                timeToShot[key] = Player.GetActualCooldown(key);
            }

            Vector3 barPos;
            // A default muzzle point one unit above the avatar; it is replaced by the gun's barrel
            // point below.
            barPos = Player.AttachedAvatar.transform.TransformPoint(Vector3.up);

            var metaInfo = weapon.Info as GunPrefabInfo;
            if (metaInfo == null)
                return;

            // The shot origin is this object's position plus the barrel's offset from the avatar.
            barPos = weapon.Info.transform.TransformPoint(new Vector3(metaInfo.barrel.x, metaInfo.barrel.y, 0));
            var barPosDif = barPos - Player.AttachedAvatar.transform.position;
            var recoilAngle = GetRecoilAngle();

            // A random sign times (1 − r²) times the spread, so offsets cluster toward the full
            // angle; for example, r = 0.5 gives 0.75 of recoilAngle.
            var rndAngle = Mathf.Sign(UnityEngine.Random.Range(-1f, 1f)) * (1 - Mathf.Pow(UnityEngine.Random.value, 2)) * recoilAngle;

            if (weapon.Item.StuffWeapon.DamageType == DamageTypeEnum.Rifle)
            {
                // With Custom = 5, each shot adds 0.2, so five quick shots reach full rifle
                // spread.
                var perBulProg = 1f / weapon.Props.Custom;
                recoilProgress = Mathf.Clamp(recoilProgress + perBulProg, 0, 1);
                recoilVector = Quaternion.Euler(0, 0, rndAngle) * shootVector;
                CombatCamera.Instance.Shake(-recoilVector.normalized, weapon.Props.Cooldown * 0.2f);
            }
            else if (weapon.Item.StuffWeapon.DamageType == DamageTypeEnum.Sniper || weapon.Item.StuffWeapon.DamageType == DamageTypeEnum.Launcher)
            {
                recoilVector = Quaternion.Euler(0, 0, rndAngle) * shootVector;
                CombatCamera.Instance.Shake(ShakeTypes.SniperRecoil, 0, -recoilVector.normalized);
            }
            else
            {
                // Shotguns and other types send the stick direction unrotated; their spread
                // travels only in Angle.
                recoilVector = shootVector;
            }
            // Ammo is spent before ShootInfo is built, so GetPrimaryDamageMode sees the count
            // after the shot and the CriticalHit bonus lands on the shot that empties the clip.
            Player.ChangeClipCount(Player.CurrentAmmo - 1);

            var sinfo = new ShootInfo
            {
                Position = transform.position + barPosDif,
                Direction = recoilVector.normalized,
                WeaponSlot = WeaponSlotEnum.Primary,
                DamageType = weapon.Item.StuffWeapon.DamageType,
                DamageMod = GetPrimaryDamageMode(weapon),
                Angle = recoilAngle,
            };

            // Rifle shots are queued for SendMove instead of being sent through SendShoot.
            if (sinfo.DamageType == DamageTypeEnum.Rifle)
            {
                shootToSend = sinfo;
                var skill = Player.GetSpecialSkillData(SpecialSkillEnum.SilenceHit);
                if (skill.Value1 > 0)
                {
                    // With SilenceHit active a second round, if one is left, is spent 0.1 s later
                    // and sent the same way, reusing this shot's info.
                    timerManager.AddTask(0.1f, () =>
                    {
                        if (Player.CurrentAmmo > 0)
                        {
                            Player.ChangeClipCount(Player.CurrentAmmo - 1);
                            shootToSend = sinfo;
                        }
                    });
                }
                return;
            }

            Main.Instance.PhotonClient.SendShoot(sinfo);
        }

        private float GetPrimaryDamageMode(PlayerWeaponInstance weapon)
        {
            // Starts from the player's global modifier and adds CriticalHit's Value1 only when the
            // clip is empty when the shot is built.
            var ret = Player.GlobalDamageMod;
            var skill = Player.GetSpecialSkillData(SpecialSkillEnum.CriticalHit, weapon.Item.StuffWeapon.DamageType);
            if (skill.Value1 > 0 && Player.CurrentAmmo == 0)
            {
                ret += skill.Value1;
            }
            return ret;
        }

        public void ResetScatter()
        {
            scatterControl.Angle = 0f;
        }

        public void MeleeAttack()
        {
            var weapon = Player.Weapons[WeaponSlotEnum.Melee];
            // Melee checks only its own slot, while a primary shot also restarts the melee
            // cooldown.
            if (!Player.Alive || timeToShot[WeaponSlotEnum.Melee] > 0 || weapon == null)
            {
                return;
            }

            timeToShot[WeaponSlotEnum.Melee] = Player.GetActualCooldown(WeaponSlotEnum.Melee);
            // Attacking ends the player's invulnerability.
            if (Player.Invulnerable)
            {
                Player.Invulnerable = false;
            }

            ShootInfo sinfo;
            {
                sinfo = new ShootInfo
                {
                    Position = transform.position,
                    Direction = ShootingVector,
                    DamageType = weapon.Item.StuffWeapon.DamageType,
                    WeaponSlot = WeaponSlotEnum.Melee,
                    DamageMod = GetPrimaryDamageMode(weapon),
                };
            }
            Main.Instance.PhotonClient.SendShoot(sinfo);
        }

        public void Reload()
        {
            var weapon = Player.Weapons[WeaponSlotEnum.Primary];
            if (!Player.Alive || reloadTime > 0 || weapon == null)
            {
                return;
            }

            var clipSize = (int)weapon.Props.ClipSize;
            // A full clip needs no reload.
            if (Player.CurrentAmmo >= clipSize)
            {
                return;
            }

            // clear the clip 
            Player.ChangeClipCount(0);
            // The clip stays at 0 for the whole countdown; Update calls Player.ReloadClip when
            // reloadTime reaches zero.
            reloadTime = weapon.Props.ReloadTime;

            // Non-positive reload times fall back to one second; at 0 the countdown would never
            // run and the clip would stay empty.
            if (reloadTime <= 0)
            {
                Debug.LogError("Incorrect reloading time " + reloadTime);
                reloadTime = 1;
            }
        }

        public void ShootingUpdate()
        {
            // Only weapons with auto-fire keep shooting while the stick is held; other weapons
            // fire only from OnInputAction.
            if (Player.Weapons[WeaponSlotEnum.Primary].Item.StuffWeapon.IsAutoFireAvailable())
            {
                ShootAction(ShootingVector);
            }
        }

        public void GrenadeThrow(Vector2 direction)
        {
            // The grenade cooldown is a fixed 0.5 s set after the throw; a primary shot can also
            // set it through GetActualCooldown.
            if (Player.Alive && Player.Grenades > 0 && !IsGunOnCooldown(WeaponSlotEnum.Grenade))
            {
                if (Player.Invulnerable)
                {
                    Player.Invulnerable = false;
                }
                Player.Grenades--;
                if (Player.Grenades <= 0)
                {
                    // Turns off the grenade button through the shared data store once the last
                    // grenade is thrown.
                    Main.Instance.Data.Set(StickerButtonControl.GetEnabledDataname(StickerType.Grenade), false);
                }
                var weapon = Player.Weapons[WeaponSlotEnum.Grenade];

                var barPos = Player.AttachedAvatar.transform.TransformPoint(Vector3.up);

                var metaInfo = weapon.Info as GunPrefabInfo;
                barPos = weapon.Info.transform.TransformPoint(new Vector3(metaInfo.barrel.x, metaInfo.barrel.y, 0));
                var barPosDif = barPos - Player.AttachedAvatar.transform.position;

                var sinfo = new ShootInfo
                {
                    Position = transform.position + barPosDif,
                    Direction = direction,
                    DamageType = weapon.Item.StuffWeapon.DamageType,
                    WeaponSlot = WeaponSlotEnum.Grenade,
                    DamageMod = Player.GlobalDamageMod,
                };
                Main.Instance.PhotonClient.SendShoot(sinfo);

                timeToShot[WeaponSlotEnum.Grenade] = 0.5f;
            }
        }

        protected void Update()
        {
            // Timers are serviced before the avatar and CanMove checks, so queued sends and tasks
            // keep running while the player is frozen or has no avatar.
            timerManager.Service();

            if (Player.AttachedAvatar == null)
            {
                return;
            }

            if (!CanMove)
            {
                return;
            }

            Vector2 moveVector;

            // Downward movement input is clamped out, so the move fallback never aims downward.
            moveVector = new Vector2(InputMovingVector.x, Mathf.Clamp01(InputMovingVector.y));

            // Aim priority is the grenade stick (unnormalized), then the shooting stick, then
            // movement; when all are zero, the previous ShootingVector stays.
            if (InputGrenadeState)
            {
                ShootingVector = InputGrenadeVector;
            }
            else if (!InputShootingVector.IsZero())
            {
                ShootingVector = InputShootingVector.normalized;
            }
            else if (!moveVector.IsZero())
            {
                ShootingVector = moveVector.normalized;
            }

            {
                // Reset every frame and set again only when the conditions below hold.
                scatterControl.Distance = 0f;
                IsSniping = false;
                if (Player.Alive && Player.Weapons[WeaponSlotEnum.Primary]!= null && Player.Weapons[WeaponSlotEnum.Primary].Item != null)
                {
                    PlayerWeaponInstance primaryWeapon = Player.Weapons[WeaponSlotEnum.Primary];
                    // Pushing the shooting stick past 0.7 counts as aiming: sniper and launcher
                    // weapons mark sniping, and while shooting the avatar switches back to the
                    // primary gun.
                    if (InputShootingVector.magnitude > 0.7f)
                    {
                        if (primaryWeapon.Item.StuffWeapon.DamageType == DamageTypeEnum.Sniper || primaryWeapon.Item.StuffWeapon.DamageType == DamageTypeEnum.Launcher)
                        {
                            IsSniping = true;
                        }
                        if (InputShootingState && Player.AttachedAvatar.CurrentWeaponSlot != WeaponSlotEnum.Primary)
                        {
                            Player.AttachedAvatar.SwapGun(WeaponSlotEnum.Primary);
                        }
                    }
                }
                if (Player.AttachedAvatar.CurrentWeaponSlot == WeaponSlotEnum.Primary && Player.Weapons[WeaponSlotEnum.Primary]!= null && Player.Weapons[WeaponSlotEnum.Primary].Item != null)
                {
                    PlayerWeaponInstance primaryWeapon = Player.Weapons[WeaponSlotEnum.Primary];
                    var metaInfo = primaryWeapon.Info as GunPrefabInfo;
                    if (Player.Alive)
                    {
                        scatterControl.Direction = ShootingVector;
                        scatterControl.Angle = GetRecoilAngle();
                        var barPos = primaryWeapon.Info.transform.TransformPoint(new Vector3(metaInfo.barrel.x, metaInfo.barrel.y, 0));
                        scatterControl.transform.position = barPos;

                        switch (primaryWeapon.Item.StuffWeapon.DamageType)
                        {
                            case DamageTypeEnum.Rifle:
                                // Only rifles show the cone at a distance, 1.5.
                                scatterControl.Distance = 1.5f;
                                break;
                            default:
                                scatterControl.Distance = 0f;
                                break;
                        }
                    }
                }
                if (Player.AttachedAvatar.LaserRay != null)
                {
                    // The laser sight shows only for non-keyboard controls, while sniping, alive,
                    // off cooldown and not reloading.
                    Player.AttachedAvatar.LaserRay.GetChild(0).GetComponent<Renderer>().enabled = Main.Instance.InputManager.ControlType != ControlTypeEnum.Keyboard && IsSniping && Player.Alive && timeToShot[WeaponSlotEnum.Primary] == 0 && !IsReloading;
                }
                // Cooldowns tick down here even before the room starts, since this runs ahead of
                // the room check.
                foreach (var key in timeToShot.Keys.ToList())
                {
                    timeToShot[key] = Mathf.Clamp(timeToShot[key] - Time.deltaTime, 0, 100f);
                }
                if (reloadTime > 0)
                {
                    reloadTime = Mathf.Clamp(reloadTime - Time.deltaTime, 0, 100f);
                    // The clamp makes reloadTime exactly zero, so this branch runs once per
                    // reload.
                    if (reloadTime == 0)
                    {
                        Player.ReloadClip();
                        Main.Instance.Data.Set("reloadProgress", 0f);

                        var weapon = Player.Weapons[WeaponSlotEnum.Primary];
                        switch (weapon.Item.StuffWeapon.DamageType)
                        {
                            case DamageTypeEnum.Sniper:
                                SoundManager.PlayUISoundByName("sniperrifle_reloaded");
                                break;
                            case DamageTypeEnum.Shotgun:
                                SoundManager.PlayUISoundByName("shotgun_reloaded");
                                break;
                            default:
                                SoundManager.PlayUISoundByName("weapon_reloaded");
                                break;
                        }
                    }
                    else
                    {
                        // UI progress; for example, ReloadTime 2 with 0.5 s left gives 1 − 0.5 / 2
                        // = 0.75.
                        Main.Instance.Data.Set("reloadProgress", 1f - reloadTime / Player.Weapons[WeaponSlotEnum.Primary].Props.ReloadTime);
                    }
                }
            }

            if (Client == null || Client.State == ExitGames.Client.Photon.LoadBalancing.ClientState.Disconnected ||
               Client.CurrentRoom == null ||
               Client.CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started)
                return;
            if (InputGrenadeState)
            {
                if (!alreadyPulledRing)
                {
                    SoundManager.PlayWorldSoundByName(gameObject, "pin_pull");
                }
                alreadyPulledRing = true;
            }
            else
            {
                alreadyPulledRing = false;
            }
            // Dead players lose all rifle recoil build-up and skip shooting, melee and movement.
            if (Client.CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started || !Player.Alive)
            {
                recoilProgress = 0;
                return;
            }

            if (reloadTime == 0)
            {
                if (InputShootingState)
                {
                    if (InputShootingVector.magnitude > 0.7f)
                    {
                        ShootingUpdate();
                    }
                }
                // An empty clip starts a reload without any input.
                if (InputReloadState || Player.CurrentAmmo <= 0)
                {
                    Reload();
                }
            }

            if (InputMeleeState)
            {
                MeleeAttack();
            }

            if (timeToShot[WeaponSlotEnum.Primary] == 0)
            {
                // Drains only while the primary is off cooldown; full spread of 1 cools to 0 in
                // rifleCoolingTime seconds.
                recoilProgress = Mathf.Clamp01(recoilProgress - Time.deltaTime / rifleCoolingTime);
            }

            var velocity = InputMovingVector * Player.AttachedAvatar.MaxPlayerSpeed;

            // Only the horizontal part of the stick is kept; the vertical speed is rebuilt from
            // gravity and jump below.
            velocity.y = 0;

            // Dead zone: speeds under 20% of the maximum are zeroed; for example, with a maximum
            // of 5, anything under 1 stops.
            if (velocity.magnitude < Player.AttachedAvatar.MaxPlayerSpeed * 0.2f)
            {
                velocity = Vector2.zero;
            }

            // Pulling the stick down past 0.8 stops horizontal movement.
            if (InputMovingVector.y < -0.8f)
            {
                velocity.x = 0;
            }

            var pos = transform.position;

            if (controller.isGrounded)
            {
                if (isTopJump)
                {
                    Player.AddAchievement("YOUR_TOP_JUMP_ACHIEVEMENT_ID");
                }
                isTopJump = false;
                gravity = 0;
                jumpStr = 0;
            }
            else
            {
                gravity = Mathf.Clamp(gravity + Time.deltaTime * 12, 0, 15);
            }
            // A jump can start whenever jumpStr has decayed below 0.001, including in mid-air, if
            // the stick is pushed above 0.6.
            if (jumpStr < 0.001f)
            {
                if (InputMovingVector.y > 0.6f)
                {
                    jumpStr = 9;
                    isTopJump = true;
                }
            }
            if (jumpStr > 0.001f)
            {
                if (InputMovingVector.y > 0.4f)
                {
                    jumpSupport = gravity / 2.5f;
                }
                else
                {
                    jumpSupport = 0;
                }
            }
            else
            {
                jumpSupport = 0;
            }
            // The easing depends on frame rate: at 60 fps, jumpStr loses about 1.3% per frame.
            jumpStr = Mathf.Lerp(jumpStr, 0, Time.deltaTime * 0.8f);
            velocity.y += -gravity + jumpStr + jumpSupport;
            // Jetpack effect strength; jumpStr 9 gives 0.6, and the effect reaches 0 once jumpStr
            // falls to 3.
            Player.AttachedAvatar.JetpackForce = Mathf.Clamp01(jumpStr / 10 - 0.3f);

            if (controller.isGrounded)
            {
                // On the ground, horizontal speed is divided by the vertical speed clamped to
                // 1..10, so any vertical speed above 1 slows walking.
                velocity.x = velocity.x / Mathf.Clamp(Mathf.Abs(controller.velocity.y), 1, 10);
            }
            controller.Move(velocity * Time.deltaTime);
            // Copies the controller's resulting position to the avatar after the move.
            Player.AttachedAvatar.SetLocalPosition(transform.localPosition, true);
        }

        /// <summary>
        /// Lets other code cancel the primary cooldown, an ongoing reload, or both. Clearing the
        /// reload plays the reloaded sound but does not call ReloadClip, so the clip keeps its
        /// current count.
        /// </summary>
        internal void RefreshGun(bool clearReloading = true, bool clearCooldown = true)
        {
            if (clearCooldown)
                timeToShot[WeaponSlotEnum.Primary] = 0;
            if (clearReloading)
            {
                reloadTime = 0;
                Main.Instance.Data.Set("reloadProgress", 0f);
                SoundManager.PlayUISoundByName("weapon_reloaded");
            }
        }

        #endregion
    }
}
