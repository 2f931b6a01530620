namespace DalriVex.FlatArmy2
{
    public enum ShopItemTypeEnum
    {
        Armor,
    }
}
