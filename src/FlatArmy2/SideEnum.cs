/*
 * Sides: Neutral is zero and the default, then Ally and Enemy.
 */
namespace DalriVex.FlatArmy2
{
    public enum SideEnum
    {
        Neutral,
        Ally,
        Enemy,
    }
}
