// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup: plain values.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
