// Stand-in for Unity's UnityEngine.MeshFilter: the mesh as a plain value.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
