namespace DalriVex.FlatArmy2
{
    // Sent over the network as a byte.
    public enum SpecialSkillEnum
    {
        None = 0,
        CriticalHit,
        Piercing,
        Poisoning,
        SilenceHit,
        SpeedBuff,
    }
}
