namespace DalriVex.FlatArmy2
{
    // Scene build indexes (2 is the hangar, 3 the tutorial level).
    public enum LevelEnum
    {
        Connecting = 0,
    }
}
