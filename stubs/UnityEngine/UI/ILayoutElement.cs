// Stand-in for Unity's UnityEngine.UI.ILayoutElement: the sizes the game reads.
namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }

        float preferredHeight { get; }
    }
}
