namespace DalriVex.FlatArmy2
{
    // The number is the index in the options list.
    public enum StickerTypeEnum
    {
        Static = 0,
        DynamicFloating = 1,
    }
}
