namespace DalriVex.FlatArmy2.Stuff
{
    /// <summary>
    /// One row of the weapon levelling rewards table (WeaponLevelRewards.csv).
    /// </summary>
    public class WeaponLevelReward : BaseStuffItem
    {
        [DataName("level")]
        public int Level { get; set; }
    }
}
