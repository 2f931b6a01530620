// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: plain values.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
