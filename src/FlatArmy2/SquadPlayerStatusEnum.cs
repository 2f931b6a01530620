/*
 * Squad player status, from Offline (0) through Online to Ready (2).
 */
namespace DalriVex.FlatArmy2
{
    public enum SquadPlayerStatusEnum
    {
        Offline,
        Online,
        Ready,
    }
}
