namespace DalriVex.FlatArmy2
{
    // The number indexes icons, effects and blueprints.
    public enum Rarity
    {
        Common = 0,
        Uncommon = 1,
        Rare = 2,
    }
}
