namespace DalriVex.FlatArmy2.Character
{
    /// <summary>
    /// A friend's account as the backend lists it, with the online status the chat reports.
    /// </summary>
    public class PhotonAccountInfo : AccountInfo
    {
        public ChatUserStatusEnum Status { get; set; }
    }
}
