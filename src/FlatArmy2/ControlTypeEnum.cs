/*
 * Input device kinds, with Unknown as the default zero value.
 */
namespace DalriVex.FlatArmy2
{
    public enum ControlTypeEnum
    {
        Unknown,
        Keyboard,
        Touch,
        XBox,
        PlayStationGamepad,
    }
}
