// Stand-in for Unity's UnityEngine.CapsuleCollider: its shape as plain values (upright along the object's
// up, scale left out), and where a ray enters it (for Physics).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        // The capsule is the points within radius of its axis segment a-b: its first point on the ray is
        // the nearest entry into the side or into the sphere at either end. A ray that starts inside misses.
        internal override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var half = transform.up * Mathf.Max(height / 2 - radius, 0f);
            Vector3 a = transform.TransformPoint(center) - half, ab = half * 2, o = ray.origin, d = ray.direction;
            if (Vector3.Distance(o, Closest(a, ab, o)) <= radius)
            {
                return false;
            }
            var enter = float.PositiveInfinity;
            // The side: |(p - a) off the axis| = radius, between the ends.
            var axis = ab.sqrMagnitude > 0f ? ab.normalized : Vector3.up;
            Vector3 dp = d - axis * Vector3.Dot(d, axis), op = (o - a) - axis * Vector3.Dot(o - a, axis);
            var t = Enter(Vector3.Dot(dp, dp), Vector3.Dot(dp, op), Vector3.Dot(op, op) - radius * radius);
            var along = Vector3.Dot(o + d * t - a, axis);
            if (along >= 0f && along * along <= ab.sqrMagnitude)
            {
                enter = t;
            }
            foreach (var end in new[] { a, a + ab })
            {
                enter = Mathf.Min(enter, Enter(1f, Vector3.Dot(d, o - end), (o - end).sqrMagnitude - radius * radius));
            }
            if (float.IsPositiveInfinity(enter) || enter > maxDistance)
            {
                return false;
            }
            var point = o + d * enter;
            hitInfo = new RaycastHit { point = point, normal = (point - Closest(a, ab, point)).normalized, distance = enter, collider = this };
            return true;
        }

        // The first t >= 0 with qa t^2 + 2 qb t + qc = 0, or infinity.
        static float Enter(float qa, float qb, float qc)
        {
            var h = qb * qb - qa * qc;
            if (qa <= 0f || h < 0f)
            {
                return float.PositiveInfinity;
            }
            var t = (-qb - Mathf.Sqrt(h)) / qa;
            return t >= 0f ? t : float.PositiveInfinity;
        }

        static Vector3 Closest(Vector3 a, Vector3 ab, Vector3 p)
        {
            return ab.sqrMagnitude > 0f ? a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : a;
        }
    }
}
