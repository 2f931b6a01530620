using UnityEngine;

namespace DalriVex.FlatArmy2
{
    // An entry of the level-up pop-up.
    public interface IRewardItem
    {
        string DisplayName { get; }
        Sprite Icon { get; }
        Rarity Rarity => Rarity.Common;
    }
}
