/*
 * Holds references, assigned in the Inspector, to the parts of one reward entry: its name text,
 * canvas groups, item info, two separators with preset heights, and its effect objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class BeautyRewardWindowInfo : MonoBehaviour
    {
        public Text Name;
        public CanvasGroup TextGroup;
        public CanvasGroup group;
        public RewardItemInfo itemInfo;
        public LayoutElement BackgroundSeparator;
        public float BackgroundSeparatorHeight;
        public LayoutElement ItemSeparator;
        public float ItemSeparatorHeight;
        public List<GameObject> effects;
    }
}
