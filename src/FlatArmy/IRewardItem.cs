using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Something the first generation handed out as a reward.
    /// </summary>
    public interface IRewardItem
    {
        Sprite Icon { get; }
    }
}
