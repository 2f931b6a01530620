// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer: the mesh as a plain value, nothing is drawn.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
