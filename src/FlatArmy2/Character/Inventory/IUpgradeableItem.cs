namespace DalriVex.FlatArmy2.Character.Inventory
{
    // An item that takes parts to level up.
    public interface IUpgradeableItem
    {
    }
}
