/*
 * Guide direction values; None is zero, and the other five follow in order.
 */
namespace DalriVex.FlatArmy2
{
    public enum GuideDirectionEnum
    {
        None,
        Forward,
        ForwardUp,
        Down,
        Melee,
        Reload,
    }
}
