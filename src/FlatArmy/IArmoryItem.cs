using UnityEngine;
using DalriVex.FlatArmy2;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// A first-generation weapon or armour piece as the armory shows it.
    /// </summary>
    public interface IArmoryItem
    {
        int UpgradePrice { get; }
        int Level { get; }
        int Upgrades { get; set; }
        int MaximumUpgrades { get; }
        Sprite Icon { get; }
        Rarity Rarity { get; }
        string DisplayName { get; }
        IRewardItem Salvage();
    }
}
