namespace DalriVex.FlatArmy2.Character.Comparator
{
    // Result of comparing the player's weapon statistics with the averages; nothing fills it yet.
    public class ComparatorResult
    {
    }
}
