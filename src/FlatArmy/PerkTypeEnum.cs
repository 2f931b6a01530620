using System;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// One bit per perk: the perk with stuff id N is (PerkTypeEnum)(1L &lt;&lt; N).
    /// </summary>
    [Flags]
    public enum PerkTypeEnum : long
    {
        None = 0
    }
}
