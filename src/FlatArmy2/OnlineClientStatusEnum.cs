/*
 * Client status values, from Offline (0) through Connecting and BadConnection to Ready (3).
 */
namespace DalriVex.FlatArmy2
{
    public enum OnlineClientStatusEnum
    {
        Offline,
        Connecting,
        BadConnection,
        Ready,
    }
}
