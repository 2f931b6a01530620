/*
 * Connection quality values, from None (0) through Bad and Normal to Good (3).
 */
namespace DalriVex.FlatArmy2
{
    public enum ConnectionQualityEnum
    {
        None,
        BadConnection,
        NormalConnection,
        GoodConnection,
    }
}
