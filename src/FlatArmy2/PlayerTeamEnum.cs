namespace DalriVex.FlatArmy2
{
    // Team numbers: 0 free-for-all, 1 and 2 the two teams.
    public enum PlayerTeamEnum
    {
        Free = 0,
        Blue = 1,
    }
}
