namespace DalriVex.FlatArmy2
{
    // Sent over the network as a byte.
    public enum BodyPartEnum
    {
        Unknown,
        Head,
    }
}
