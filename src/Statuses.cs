namespace DalriVex
{
    // Answer of a ContinuesPath step.
    public enum Statuses
    {
        Next,
        Wait,
        Error,
    }
}
