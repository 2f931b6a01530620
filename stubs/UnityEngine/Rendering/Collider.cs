// Stand-in for Unity's UnityEngine.Collider: its bounds, and where a ray enters them (for Physics);
// nothing moves or collides.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // A point box at the object's position.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Where the ray enters the bounds (an axis-aligned box) within maxDistance; a ray that starts
        // inside misses, as in Unity.
        internal virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var b = bounds;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { b.center.x - b.size.x / 2, b.center.y - b.size.y / 2, b.center.z - b.size.z / 2 };
            float[] max = { b.center.x + b.size.x / 2, b.center.y + b.size.y / 2, b.center.z + b.size.z / 2 };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            var normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > enter)
                {
                    enter = Mathf.Min(t1, t2);
                    normal = new Vector3(i == 0 ? -Mathf.Sign(d[i]) : 0f, i == 1 ? -Mathf.Sign(d[i]) : 0f, i == 2 ? -Mathf.Sign(d[i]) : 0f);
                }
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            if (enter < 0f || enter > exit || enter > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, normal = normal, distance = enter, collider = this };
            return true;
        }
    }
}
