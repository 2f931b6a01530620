/*
 * Purchase kinds; Tags comes first, so it is the default zero value.
 */
namespace DalriVex.FlatArmy2
{
    public enum PurchaseType
    {
        Tags,
        Gold,
        Premium,
        Armor,
        Weapon,
        Set,
    }
}
