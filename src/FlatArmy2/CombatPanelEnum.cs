/*
 * Combat panels; Score, value 0, is the only one defined.
 */
namespace DalriVex.FlatArmy2
{
    public enum CombatPanelEnum
    {
        Score,
    }
}
