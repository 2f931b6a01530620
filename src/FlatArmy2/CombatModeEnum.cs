/*
 * Three combat modes, in order: Online is 0, Friends 1, Offline 2.
 */
namespace DalriVex.FlatArmy2
{
    public enum CombatModeEnum
    {
        Online,
        Friends,
        Offline,
    }
}
