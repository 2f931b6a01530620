namespace DalriVex.FlatArmy2
{
    // Android is the mobile build that Main.Platform reports as Mobile.
    public enum PlatformTypeEnum
    {
        Mobile,
        Standalone,
        Web,
        Android = Mobile,
    }
}
