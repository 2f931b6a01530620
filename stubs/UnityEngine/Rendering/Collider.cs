// Stand-in for Unity's UnityEngine.Collider: plain values; nothing collides.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // A point box at the object's position.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
}
