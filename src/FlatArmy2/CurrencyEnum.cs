namespace DalriVex.FlatArmy2
{
    // Unknown is the value of an empty cost cell; the number is the icon file name.
    public enum CurrencyEnum
    {
        Unknown = 0,
        Gold = 1,
        Tags = 2,
        Real = 3,
    }
}
