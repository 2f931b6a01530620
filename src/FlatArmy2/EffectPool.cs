/*
 * Plays pooled hit and impact effects without instantiating per hit. Awake creates one parked
 * instance of each listed prefab, keyed by the prefab's instance ID. The static Create methods
 * emit particles from that instance at the requested spot and play its sounds. Instance is set in
 * Awake, so the static methods only work after it has run, and any prefab passed to them must be
 * in the prefabs list or GetEffect throws.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DalriVex.FlatArmy2 {
    public class EffectPool : MonoBehaviour {
        [SerializeField]
        private GameObject defaultFleshHit;

        [SerializeField]
        private GameObject defaultFleshHitNoBlood;

        [SerializeField]
        private GameObject defaultWallHit;
        
        [SerializeField]
        private GameObject defaultRichochet;

        [SerializeField]
        private GameObject defaultBloodOnWall;

        /// <summary>
        /// Set to the last EffectPool to wake; the static helpers all go through it.
        /// </summary>
        public static EffectPool Instance { get; private set; }

        public class Effect {
            public GameObject gameObject;
            public ParticleSystem[] particles;
            public EnviromentSound[] sounds;
            public Effect(GameObject gameObject) {
                this.gameObject = gameObject;
                // Every ParticleSystem of the effect, the root's and its children's, is emitted.
                this.particles = gameObject.GetComponentsInChildren<ParticleSystem>();
                this.sounds = gameObject.GetComponentsInChildren<EnviromentSound>();
            }
        }

        [SerializeField]
        private List<GameObject> prefabs;
        Dictionary<int, Effect> effectInstances;

        void Awake() {
            Instance = this;
            LoadPrefabs();
        }

        void Start() {
            // Emits one particle and clears it at once for each system, so each has emitted once
            // before the first real hit.
            foreach (Effect effect in this.effectInstances.Values) {
                foreach (ParticleSystem particle in effect.particles) {
                    particle.Emit(1);
                    particle.Clear();
                }
            }
        }

        void LoadPrefabs() {
            this.effectInstances = new Dictionary<int, Effect>();
            foreach (GameObject prefab in this.prefabs) {
                // Keyed by the prefab asset's ID, not the instance's, so callers look effects up
                // with the prefab they hold.
                int instanceId = prefab.GetInstanceID();
                Effect fxSource = new Effect(Instantiate(prefab));
                fxSource.gameObject.transform.SetParentClear(transform);
                // Parked far off at (10000, 10000, 10000); the instance itself stays active there.
                fxSource.gameObject.transform.position = Vector3.one * 10000f;
                fxSource.gameObject.SetActive(true);
                try {
                    this.effectInstances.Add(instanceId, fxSource);
                } catch (ArgumentException) {
                    Debug.LogErrorFormat("Already instance found ({0})", instanceId);
                }
            }
        }

        public Effect GetEffect(GameObject prefab) {
            int instanceId = prefab.GetInstanceID();
            Effect effect;
            if (!this.effectInstances.TryGetValue(instanceId, out effect)) {
                // An unknown prefab is an error rather than an on-demand load.
                throw new ArgumentException(String.Format("Instance of prefab {0} ({1}) not found", instanceId, prefab.name));
            }

            return effect;
        }

        public static void CreateFleshHit(Vector2 position, Vector2 normal, GameObject prefab = null) {
            // A zero normal would give no direction, so it falls back to up.
            if (normal == Vector2.zero) {
                normal = Vector2.up;
            }

            // With blood off, the no-blood default is used even when a prefab is given; with blood
            // on, a given prefab wins over the default.
            if (Options.IsBloodEnabled) {
                if (prefab == null) {
                    CreateEffect(Instance.defaultFleshHit, position, normal);
                    return;
                }
            } else {
                CreateEffect(Instance.defaultFleshHitNoBlood, position, normal);
                return;
            }

            CreateEffect(prefab, position, normal);
        }

        public static void CreateWallHit(Vector2 position, Vector2 normal, GameObject prefab = null) {
            if (prefab == null) {
                CreateEffect(Instance.defaultWallHit, position, normal);
                return;
            }
            CreateEffect(prefab, position, normal);
        }

        public static void CreateRicochet(Vector2 position, GameObject prefab = null) {
            if (prefab == null) {
                CreateEffect(Instance.defaultRichochet, position);
                return;
            }
            CreateEffect(prefab, position);
        }

        public static void CreateBloodOnWall(Vector2 position) {
            CreateEffect(Instance.defaultBloodOnWall, position);
        }

        public static void CreateEffect(GameObject prefab, Vector2 position) {
            CreateEffect(prefab, position, Vector2.zero);
        }

        private static void CreateEffect(GameObject prefab, Vector2 position, Vector2 normal) {
            Effect effect = Instance.GetEffect(prefab);
            ParticleSystem[] particles = effect.particles;
            // An effect with no particle systems logs and returns before playing its sounds.
            if (particles.Length == 0) {
                Debug.LogErrorFormat("Particles not found. Instance ID {0}", prefab.GetInstanceID());
                return;
            }

            // Position sits at z = 1. The velocity is the normal scaled to 0.001, so it carries
            // the direction with almost no motion, and the zero normal from the public overload
            // gives none.
            ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams() {
                position = new Vector3(position.x, position.y, 1f),
                velocity = normal * 0.001f,
                applyShapeToPosition = true,
            };

            foreach (ParticleSystem particle in particles) {
                particle.Emit(emitParams, 1);
            }
            
            foreach (EnviromentSound sound in effect.sounds) {
                SoundManager.PlayEffectSound(sound, position);
            }
        }
    }
}
