// Stand-in for Unity's UnityEngine.UI.HorizontalOrVerticalLayoutGroup: plain values.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Nothing here reads this value, while Unity spaces the children by it.
        /// </summary>
        public float spacing { get; set; }

        public bool childForceExpandWidth { get; set; } = true;

        public bool childForceExpandHeight { get; set; } = true;
    }
}
