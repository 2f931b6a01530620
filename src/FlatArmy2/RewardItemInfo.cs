/*
 * Holds the icon Image that reward windows fill with a sprite and tint.
 */
namespace DalriVex.FlatArmy2
{
    using UnityEngine;
    using UnityEngine.UI;

#pragma warning disable 0168
    public class RewardItemInfo : MonoBehaviour
    {
        public Image Icon;
    }
#pragma warning restore 0168
}
