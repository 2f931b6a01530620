using System.Linq;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Component on the root of a level prefab. The level made last is Instance; InitMap hands it
    /// the map's waypoints, and its respawn points are those marked respawn.
    /// </summary>
    public class Level : BaseBindableBehaviour
    {
        public static Level Instance { get; private set; }

        public Texture2D MaskTexture;
        public Texture2D ShadowTexture;
        public Vector4 MaskVector;

        /// <summary>
        /// Centre and size the camera stays inside; a zero size leaves the camera free.
        /// </summary>
        public Rect CameraLimit;

        public Vector2[] respawnPoints = new Vector2[0];

        public Map LevelMapInfo { get; private set; }

        public virtual void Awake()
        {
            Instance = this;
        }

        public virtual void InitMap(Map map)
        {
            LevelMapInfo = map;
            respawnPoints = map.WayPoints.Where(w => w.IsRespawnPoint).Select(w => w.Position).ToArray();
        }

        public virtual void Service()
        {
        }

        public virtual void SpecialEvent(int id)
        {
        }

        public virtual void OnRoomEnd()
        {
        }

        public virtual void OnDrawGizmos()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
