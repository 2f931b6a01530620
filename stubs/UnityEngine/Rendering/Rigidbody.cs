// Stand-in for Unity's UnityEngine.Rigidbody and ForceMode: forces change the velocity; nothing is
// simulated, so the body does not move by itself.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool sleeping { get; private set; }

        /// <summary>
        /// Changes velocity at once and ignores isKinematic, unlike Unity, which applies forces at
        /// the next physics step and not to kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
            sleeping = false;
        }

        // Pushes away from the explosion, fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            // upwardsModifier is ignored here, unlike Unity.
            AddForce(away.normalized * explosionForce * scale, mode);
        }

        public void Sleep() { sleeping = true; }
        public void ResetInertiaTensor() { }
    }
}
