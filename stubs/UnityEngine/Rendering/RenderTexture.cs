// Stand-in for Unity's UnityEngine.RenderTexture: a size only, nothing is rendered.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
