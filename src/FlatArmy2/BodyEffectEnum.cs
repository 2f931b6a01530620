/*
 * Bit flags, so a body can carry several effects at once; for example, Poison | SpeedUp is 33.
 */
using System;

namespace DalriVex.FlatArmy2
{
    [Flags]
    public enum BodyEffectEnum
    {
        None = 0,
        Poison = 1,
        Regen = 2,
        Berserk = 4,
        Godlike = 8,
        Invulnerable = 16,
        SpeedUp = 32,
    }
}
