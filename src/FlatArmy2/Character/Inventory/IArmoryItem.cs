namespace DalriVex.FlatArmy2.Character.Inventory
{
    // A weapon or armor of the armory.
    public interface IArmoryItem
    {
    }
}
