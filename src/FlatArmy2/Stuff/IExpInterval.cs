namespace DalriVex.FlatArmy2.Stuff
{
    // One level step of an experience table.
    public interface IExpInterval
    {
        int Delta { get; }
        int Start { get; }
        int End { get; }
    }
}
