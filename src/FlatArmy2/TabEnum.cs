/*
 * Shop tabs; ShopControl builds one tab for every value except None (0).
 */
namespace DalriVex.FlatArmy2
{
    public enum TabEnum
    {
        None = 0,
        Weapon,
        Special,
    }
}
