namespace DalriVex.FlatArmy2
{
    // Byte-backed: shots carry the slot as a boxed byte. PrimaryGun is the first-generation name of Primary.
    public enum WeaponSlotEnum : byte
    {
        Primary,
        Melee,
        Grenade,
        ExplosiveBelt,
        PrimaryGun = Primary,
    }
}
