// Stand-in for Photon LoadBalancing's code tables. The callers compare with EventCode.Join/Leave, ParameterCode.Data/ActorNr
// and ErrorCode.NoRandomMatchFound; the other numbers are chosen here.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public static class OperationCode
    {
        public const byte JoinRandomGame = 225;
        public const byte JoinGame = 226;
        public const byte CreateGame = 227;
        public const byte GetRegions = 220;
        public const byte SetProperties = 252;
        public const byte RaiseEvent = 253;
        public const byte Leave = 254;
    }

    public static class EventCode
    {
        public const byte PropertiesChanged = 253;
        public const byte Leave = 254;
        public const byte Join = 255;
    }

    public static class ParameterCode
    {
        public const byte MasterClientId = 203;
        public const byte Region = 210;
        public const byte Address = 230;
        public const byte ExpectedUsers = 238;
        public const byte Data = 245;
        public const byte GameProperties = 248;
        public const byte PlayerProperties = 249;
        public const byte Properties = 251;
        public const byte ActorList = 252;
        public const byte TargetActorNr = 253;
        public const byte ActorNr = 254;
        public const byte RoomName = 255;
    }

    public static class ErrorCode
    {
        public const short Ok = 0;
        public const short OperationNotAllowedInCurrentState = -3;
        public const short GameDoesNotExist = 32758;
        public const short NoRandomMatchFound = 32760;
        public const short GameClosed = 32764;
        public const short GameFull = 32765;
        public const short GameIdAlreadyExists = 32766;
    }

    // Byte keys of the well-known room values in a join answer's GameProperties.
    public static class GamePropertyKey
    {
        public const byte IsOpen = 253;
        public const byte IsVisible = 254;
        public const byte MaxPlayers = 255;
    }

    public static class ActorProperties
    {
        public const byte PlayerName = 255;
    }
}
