/*
 * Exposes prefab and fader references set on a scene component through a static Instance assigned
 * during Awake.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class ResourceHolder : MonoBehaviour
    {
        public GameObject MessageBoxPrefab;
        public GameObject SoulPrefab;
        public GameObject ShadowPrefab;
        public GameObject CombatFader;

        public static ResourceHolder Instance { get; protected set; }

        private void Awake()
        {
            // Whichever holder wakes last wins; reads before any Awake see null.
            Instance = this;
        }
    }
}
