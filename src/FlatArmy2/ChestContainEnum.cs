/*
 * Premium variants are separate entries, and every value is set explicitly, so moving an entry in
 * the list does not change its number.
 */
namespace DalriVex.FlatArmy2
{
    // The number indexes StuffBattleReward.ChestsLevelCount.
    public enum ChestContainEnum
    {
        CommonToken = 0,
        UncommonToken = 1,
        RareToken = 2,
        CommonParts = 3,
        UncommonParts = 4,
        RareParts = 5,
        PremRareParts = 6,
        PremRareToken = 7,
        PremUncommonParts = 8,
        PremGold = 9,
        Gold = 10,
        Tag = 11,
        PremTag = 12,
    }
}
