namespace DalriVex.FlatArmy2
{
    // Stored in room properties as an int.
    public enum GameTypeEnum
    {
        Deathmatch,
        RatingDeathmatch,
        TeamDeathmatch,
        Collect,
        Conquest,
        Tutorial,
    }
}
