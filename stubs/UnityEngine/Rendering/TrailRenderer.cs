// Stand-in for Unity's UnityEngine.TrailRenderer: widths as plain values, nothing is drawn.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }
}
