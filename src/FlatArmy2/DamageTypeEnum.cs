namespace DalriVex.FlatArmy2
{
    // Sent over the network as a byte. MeleeWeapon is the first-generation name of Melee.
    public enum DamageTypeEnum
    {
        Unknown = 0,
        Rifle,
        Shotgun,
        Sniper,
        Launcher,
        Melee,
        HandGrenade,
        Accident,
        VoidZone,
        Bullet,
        Standard,
        MeleeWeapon = Melee,
    }
}
