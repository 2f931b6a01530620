using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
    // An item that the reward, shop and craft windows can show.
    public interface IDisplayItem
    {
        string Key { get; }
        string DisplayName { get; }
        string DisplayDesc { get; }
        Sprite Icon { get; }
        Rarity Rarity { get; }
    }
}
