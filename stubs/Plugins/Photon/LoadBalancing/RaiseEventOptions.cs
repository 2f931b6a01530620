// Stand-in for Photon LoadBalancing's RaiseEventOptions, ReceiverGroup and EventCaching (no cache is kept).
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }

    public enum EventCaching : byte
    {
        DoNotCache = 0
    }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();

        public ReceiverGroup Receivers { get; set; }

        public EventCaching CachingOption { get; set; }

        public byte SequenceChannel { get; set; }
    }
}
