namespace DalriVex.FlatArmy2
{
    // Numbers as in Photon chat's user status.
    public enum ChatUserStatusEnum
    {
        Offline = 0,
        Online = 2,
        InSquad = 3,
    }
}
