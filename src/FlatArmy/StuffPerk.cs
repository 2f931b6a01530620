using System;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Perk description from the first-generation stuff data; the power of a perk is its value times
    /// its level in percent (PerkInfo.Power1/Power2).
    /// </summary>
    [Serializable]
    public class StuffPerk
    {
        public int Id;
        public float Value1;
        public float Value2;
        public int MaxPerkLevel;
    }
}
