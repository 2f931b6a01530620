/*
 * Reward item types; None is explicitly 0, and the rest follow from 1.
 */
namespace DalriVex.FlatArmy2
{
    public enum RewardItemTypeEnum
    {
        None = 0,
        Weapon,
        Armor,
        Parts,
        Token,
    }
}
