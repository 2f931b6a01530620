/*
 * The four kinds of reward a chest hands out, without rarity or premium variants.
 */
namespace DalriVex.FlatArmy2
{
    public enum ChestRewardEnum
    {
        Token,
        Parts,
        Gold,
        Tags,
    }
}
