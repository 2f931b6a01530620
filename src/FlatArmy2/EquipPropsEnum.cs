/*
 * Kinds of equipment property; the members have no set values, so they are numbered from 0 in the
 * order they are declared.
 */
namespace DalriVex.FlatArmy2
{
    // Token effects are parsed from their names (case ignored).
    public enum EquipPropsEnum
    {
        MoveSpeed,
        CriticalChance,
        Health,
        SpreadDecrease,
        GiveWeapon,
        CrouchAccuracy,
        Custom,
        MaxHealth,
        BulletType,
        AttackSpeed,
        BulletSpeed,
        Dmg,
        ExplosionZone,
        BulletMass,
        AttackRange,
        MoreShells,
        ClipSize,
        /// <summary>
        /// ReloadSpeed is last and holds 17.
        /// </summary>
        ReloadSpeed,
    }
}
