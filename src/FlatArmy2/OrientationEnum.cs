/*
 * Two orientations: Horizontal is 0 and the default, Vertical is 1.
 */
namespace DalriVex.FlatArmy2
{
    public enum OrientationEnum
    {
        Horizontal,
        Vertical,
    }
}
