// Stand-in for Unity's UnityEngine.BoxCollider: a box of the given size about the object's position; its
// bounds follow the object's scale, not its rotation.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); }
        }
    }
}
