// Stand-in for Unity's UnityEngine.CharacterController and CollisionFlags: Move moves the transform by
// the whole motion, as nothing collides; isGrounded is a plain value (false unless set).
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class CharacterController : Collider
    {
        public Vector3 velocity { get; private set; }

        // Settable so that a host or test can stand the character on ground that is not simulated.
        public bool isGrounded { get; set; }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }
    }
}
