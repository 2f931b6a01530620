using System.Collections.Generic;

namespace DalriVex.FlatArmy2.Stuff
{
    /// <summary>
    /// The rewards of one WeaponLevelRewards.csv row for a weapon past its last level (the
    /// reward_overcap_1 and reward_overcap_2 cells).
    /// </summary>
    public class WeaponMaxLevelReward : List<WeaponRewardEnum>
    {
    }
}
