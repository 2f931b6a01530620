namespace DalriVex.FlatArmy2
{
    // The names are also the keys of the CharacterExp group of Base_stats and the Type of Tasks.csv.
    public enum ActionTypeEnum
    {
        DamageTaken,
        PlayTime,
        Run,
        WinMatch,
        Headshot,
        HurtPeople,
    }
}
