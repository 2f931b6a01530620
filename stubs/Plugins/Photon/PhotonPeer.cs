// Stand-in for Photon's ExitGames.Client.Photon.PhotonPeer: a table of custom types and round-trip numbers; nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        internal class CustomType
        {
            public Type Type;
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        // Kept for reference only: events stay in this process and carry the objects themselves.
        internal static readonly Dictionary<Type, CustomType> TypeTable = new Dictionary<Type, CustomType>();

        public PhotonPeer()
        {
            // The stand-in server is in the same process: a round trip takes about no time.
            RoundTripTime = 1;
            RoundTripTimeVariance = 0;
        }

        public int RoundTripTime { get; set; }

        public int RoundTripTimeVariance { get; set; }

        // False when the code is already taken by another type; registering a type again replaces it.
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            foreach (var entry in TypeTable.Values)
            {
                if (entry.Code == code && entry.Type != customType)
                {
                    return false;
                }
            }
            TypeTable[customType] = new CustomType { Type = customType, Code = code, Serialize = serializeMethod, Deserialize = constructor };
            return true;
        }
    }
}
