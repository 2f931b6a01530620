namespace DalriVex.FlatArmy2.Stuff
{
    // A shop content whose real item is drawn at random when bought.
    public interface IRandomItem : IDisplayItem
    {
        IDisplayItem DisplayItem { get; }
        IDisplayItem RandomItem { get; }
    }
}
