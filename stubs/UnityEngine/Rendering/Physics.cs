// Stand-in for Unity's UnityEngine.Physics: a ray is tested against the enabled colliders of the loaded
// scene whose object's layer is in the mask, each by its own shape (Collider.Raycast); the hits come in
// order of distance. Nothing else of a physics engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider)))
            {
                RaycastHit hit;
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out hit, maxDistance))
                {
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(o => o.distance).ToArray();
        }
    }
}
