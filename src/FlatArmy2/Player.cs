/*
 * Holds the shared networked state of one player in a Photon room. BasePlayer reads its flags from
 * Photon custom properties under the keys in PropertyEnum, re-caching them after each
 * SetCustomProperties or CacheProperties call, and its base setters refuse changes. OnNewPosition
 * records each position update and derives speed from the time since the previous one. Service,
 * run per frame, extrapolates a smoothed position, eases the shooting vector, runs timers, and
 * once a second compares a remote player's average horizontal speed with a limit to raise a cheat
 * score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using DalriVex.FlatArmy2.Interface;


namespace DalriVex.FlatArmy2
{
    public class DeathInfo
    {
        /// <summary>
        /// Assisters starts as an empty list, so it is not null unless a caller assigns null.
        /// </summary>
        public DeathInfo()
        {
            Assisters = new List<BasePlayer>();
        }

        public GamePlayer Victim { get; set; }

        public BasePlayer Killer { get; set; }

        public IEnumerable<BasePlayer> Assisters { get; set; }

        public DamageTypeEnum DamageType { get; set; }

        public BodyPartEnum BodyPart { get; set; }

        public Vector3 Direction { get; set; }

        public int StuffWeaponId { get; set; }

    }

    public struct PropertyEnum
    {
        public const string Score = "S";
        public const string KillStreak = "MKS";
        public const string Kills = "kll";
        public const string Deaths = "dth";
        public const string Assists = "ass";
        public const string Alive = "ALV";
        public const string Level = "LVL";
        public const string Elo = "ELO";
        public const string Team = "T";
        public const string MaxHealth = "MH";
        public const string BodyEffects = "BE";
        public const string Perks = "PS";

        public const string FavoriteWeapon = "FVWPN";
        public const string Advantage = "ADV";

        public const string Difficulity = "DIF";
        public const string SpecialSkills = "SSKILL";

        public const string PID = "PID";

        
        /// <summary>
        /// Slot keys are built from the enum member name, so renaming a slot member changes the key
        /// every client expects.
        /// </summary>
        public static string Weapon(WeaponSlotEnum slot)
        {
            return "Gun_" + slot;
        }
        public static string WeaponProps(WeaponSlotEnum slot)
        {
            return "GunProps_" + slot;
        }
        public static string Armor(ArmorSlotEnum slot)
        {
            return "Armor_" + slot;
        }

    }

    public abstract class BasePlayer : ExitGames.Client.Photon.LoadBalancing.Player
    {
        private BodyEffectEnum bodyEffects;
        private bool isAlive = false;

        protected Vector2 lastPosition;
        protected float lastPositionSync;
        protected TimersManager timersManager;

        protected float cheatScore;
        private float lastSpeedCheck;

        /// <summary>
        /// Created only for remote players, so the speed check does nothing for others.
        /// </summary>
        private List<float> avgSpeed;

        /// <summary>
        /// -1 marks a value not yet read; it is loaded lazily from the StuffHolder stats.
        /// </summary>
        private float berserkPower = -1f;

        private float regenMult = -1f;


        protected internal BasePlayer(string name, int actorID, bool isLocal, ExitGames.Client.Photon.Hashtable actorProperties) : base(name, actorID, isLocal, actorProperties)
        {
            timersManager = new TimersManager(this);
            if (this is RemotePlayer)
            {
                avgSpeed = new List<float>(29);
            }
        }

        /// <summary>
        /// The base setter always throws; changing it requires an override, as with Alive and
        /// BodyEffects.
        /// </summary>
        public virtual bool Invulnerable
        {
            get { return BodyEffects.HasFlag(BodyEffectEnum.Invulnerable); }
            set { throw new InvalidOperationException("Only LocalPlayer can change properties"); }
        }
        public virtual BodyEffectEnum BodyEffects { 
            get
            {
                return bodyEffects;
            }
            protected set
            {
                throw new Exception("Only local player can set propertes");
            }
        }


        public virtual bool Alive
        {
            get { return isAlive; }
            set { throw new InvalidOperationException("Only LocalPlayer can change properties"); }
        }

        public Vector2 Position { get; protected set; }

        public Vector2 PositionSmooth { get; protected set; }
        
        public Vector2 Speed { get; protected set; }

        public Vector2 ShootingVector { get; protected set; }

        public Vector2 MovingVector { get; protected set; }

        public Vector2 ShootingVectorSmooth { get; protected set; }
        

        public bool IsGrenadeInHand { get; protected set; }

        public GameObject GameObject { get; protected set; }

        public int Team { get; protected set; }


        protected GameRoom CurrentRoom
        {
            get { return RoomReference as GameRoom; }
        }


        public float BerserkPower
        {
            get
            {
                // A stat that itself equals -1 is read again on every access.
                if (berserkPower == -1f)
                {
                    berserkPower = StuffHolder.Stats.BerserkPower;
                }
                return berserkPower;
            }
        }

        public float RegenMult
        {
            get
            {
                if (regenMult == -1f)
                {
                    // Example: a RegenPower of 25 gives 0.25.
                    regenMult = StuffHolder.Stats.RegenPower/100f;
                }
                return regenMult;
            }
        }

        public virtual void OnJoinRoom()
        {
            
        }

        public virtual void OnLeaveRoom()
        {
            
        }

        public virtual void OnShoot(ShootInfo info)
        {
            
        }

        public virtual void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType, int StuffWeaponId, DamageHitInfo damageInfo)
        {
            
        }

        public virtual void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType)
        {
            TakeDamage(damager, direction, damage, damageType, -1, new DamageHitInfo());
        }

        protected T GetCustomProperty<T>(string key, T def = default(T))
        {
            return TryGetValue(key, CustomProperties, def);
        }

        protected T TryGetValue<T>(string key, ExitGames.Client.Photon.Hashtable data, T def = default(T))
        {
            // The type test is exact for boxed values: an int stored under the key but read as
            // float logs a message and yields def.
            if (data.ContainsKey(key))
            {
                if(data[key] is T)
                    return (T) data[key];
                else
                {
				    Debug.Log(string.Format("[{3}] {2}: cant cast {0} to {1}", data[key].GetType(), typeof (T), key, NickName));
                }
            }
            return def;
        }

        /// <summary>
        /// The delta argument is not used here; Time values are read instead.
        /// </summary>
        public virtual void Service(float delta)
        {
            if(timersManager != null)
                timersManager.Service();
            // Each frame restarts from the last received position and adds at most 0.2 s of
            // motion: with Speed (5, 0) and a sync 0.5 s old, the smooth position is 1 unit ahead.
            PositionSmooth = Position;
            float dt = Mathf.Clamp(Time.time - lastPositionSync, 0f, 0.2f);
            if (dt > 0 && Alive){
                PositionSmooth += Speed * dt;
            }
            // At 60 frames per second each frame closes 25 percent of the gap.
            ShootingVectorSmooth = Vector2.Lerp(ShootingVectorSmooth, ShootingVector, Time.deltaTime * 15f);
            if (Time.time - lastSpeedCheck >= 1f)
            {
                lastSpeedCheck = Time.time;
                CheckSpeed();
            }
        }

        /// <summary>
        /// Both overrides refresh the cached alive flag and body effects right after Photon updates
        /// the property table.
        /// </summary>
        public override void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedProperties = null, bool webForward = false)
        {
            base.SetCustomProperties(propertiesToSet, expectedProperties, webForward);
            CacheProperties();
        }

        public override void CacheProperties(ExitGames.Client.Photon.Hashtable properties)
        {
            base.CacheProperties(properties);
            CacheProperties();
        }

        protected virtual void CacheProperties()
        {
            isAlive = GetCustomProperty(PropertyEnum.Alive, false);
            // Stored as an int and cast; a missing key gives no effects.
            bodyEffects = (BodyEffectEnum)GetCustomProperty(PropertyEnum.BodyEffects, 0);
        }

        public void OnNewPosition(Vector2 pos, Vector2 inputVector, Vector2 fireVector, bool isGrenadeInHand)
        {
            IsGrenadeInHand = isGrenadeInHand;
			// Two updates in the same frame give zero speed instead of a division by zero.
			if (Time.time != lastPositionSync)
			{
				Speed = (pos - Position) / (Time.time - lastPositionSync);
			}
			else
			{
				Speed = Vector2.zero;
			}
			// Only non-zero samples with elapsed time count, and only the horizontal part, as an
			// absolute value.
			if(avgSpeed != null)
                if(Speed.sqrMagnitude > 0 && Time.time - lastPositionSync > 0)
                    avgSpeed.Add(Mathf.Abs(Speed.x));
            lastPositionSync = Time.time;
            Position = pos;
            ShootingVector = fireVector;
            MovingVector = inputVector;
        }

        /// <summary>
        /// Example: samples averaging 5.85 exceed the 4.68 limit by a ratio of 1.25, which is added
        /// to cheatScore; samples are cleared after each check, passed or not.
        /// </summary>
        private void CheckSpeed()
        {
            if(avgSpeed == null || avgSpeed.Count == 0)
                return;
            const float validSpeed = 4.68f;
            float curSpeed = avgSpeed.Average();
            if (curSpeed > validSpeed)
            {
                float ratio = curSpeed/validSpeed;
                Debug.LogWarningFormat("{0} speed {1} exceeded. Cheat score: {2} + {3}", NickName, curSpeed, cheatScore, ratio);
                cheatScore += ratio;
            }
            avgSpeed.Clear();
        }

        /// <summary>
        /// In order: invulnerable or dead players cannot be hit, self-hits need canHitByself, and
        /// with Team above 0 teammates are excluded; a null enemy passes the self and team tests.
        /// </summary>
        public bool CanHitBy(BasePlayer enemy, bool canHitByself = false)
        {
            if (Invulnerable)
                return false;
            if (!Alive)
                return false;
            if (!canHitByself && enemy != null && enemy == this)
                return false;
            if (Team > 0 && enemy != null && enemy.Team == Team)
                return false;
            return true;
        }

        public virtual void OnRespawn(Vector2 pos, ExitGames.Client.Photon.Hashtable weapons)
        {
            // Both positions jump to the spawn point so smoothing does not slide from the death
            // spot.
            lastPosition = pos;
            Position = pos;
        }

        public virtual void OnDie(DeathInfo info)
        {
        }

        public virtual void OnKill(DeathInfo info)
        {
        }

        public virtual void OnAssist(DeathInfo info)
        {
        }
    }

    class DamageBody : MonoBehaviour
    {
        public BasePlayer Player { get; set; }
        private Collider cachedCollider;

        /// <summary>
        /// Looked up once; Unity's null check on a destroyed collider makes it look up again.
        /// </summary>
        public Collider Collider
        {
            get
            {
                if (cachedCollider == null)
                {
                    cachedCollider = GetComponent<Collider>();
                }
                return cachedCollider;
            }
        }
    }

    public class DamageHitInfo
    {
        public Vector3 LocalPoint { get; set; }

        public Vector3 Velocity { get; set; }

        public GameObject PlayerEffectPrefab { get; set; }
    }
}
