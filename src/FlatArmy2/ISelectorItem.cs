using UnityEngine;

namespace DalriVex.FlatArmy2
{
    // A value of a ListItemSelector.
    public interface ISelectorItem
    {
        string SelectorKey { get; }
        Sprite SelectorIcon { get; }
        string DisplayText { get; }
    }
}
