/*
 * Two sides: Left is 0 and the default, Right is 1.
 */
namespace DalriVex.FlatArmy2
{
    public enum GirlSide
    {
        Left,
        Right,
    }
}
