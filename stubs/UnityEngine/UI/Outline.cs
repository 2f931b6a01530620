// Stand-in for Unity's UnityEngine.UI.Outline: plain values, nothing is drawn.
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
