/*
 * Sticker kinds; None is zero, and the other five follow in order.
 */
namespace DalriVex.FlatArmy2
{
    public enum StickerType
    {
        None,
        Moving,
        Shooting,
        Grenade,
        Melee,
        Reload,
    }
}
