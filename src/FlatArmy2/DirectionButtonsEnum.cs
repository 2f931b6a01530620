/*
 * Four direction buttons, with None as the default zero value.
 */
namespace DalriVex.FlatArmy2
{
    public enum DirectionButtonsEnum
    {
        None,
        Up,
        Bottom,
        Left,
        Right,
    }
}
