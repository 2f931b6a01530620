namespace DalriVex.FlatArmy2.Stuff
{
    // Values of the reward_overcap_* cells of WeaponLevelRewards.csv.
    public enum WeaponRewardEnum
    {
        Gold,
        Tags,
        Token,
        Parts,
    }
}
