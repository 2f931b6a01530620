namespace DalriVex.FlatArmy2
{
    // Iterated to build the armor slots, so no alias members (250 marks an unknown armor).
    public enum ArmorSlotEnum
    {
        Headgear,
        Body,
        Legs,
    }
}
