// Part of the Photon stand-in: the in-process server that LoadBalancingClient talks to instead of Photon's cloud.
// One region; rooms live in memory while someone is inside; answers and events reach each client on its next Service.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
    internal static class LocalServer
    {
        internal const string Region = "local";
        internal const string Address = "127.0.0.1";

        private class ServerRoom
        {
            public string Name;
            public bool IsOpen;
            public bool IsVisible;
            public byte MaxPlayers;
            public string[] ExpectedUsers;
            public int LastActorNr;
            public readonly Hashtable Properties = new Hashtable();
            public readonly SortedDictionary<int, LoadBalancingClient> Actors = new SortedDictionary<int, LoadBalancingClient>();
            public readonly Dictionary<int, Hashtable> ActorProperties = new Dictionary<int, Hashtable>();

            // The lowest actor number inside is the master.
            public int MasterClientId
            {
                get { return Actors.Count == 0 ? 0 : Actors.Keys.First(); }
            }

            public bool IsFull
            {
                get { return MaxPlayers > 0 && Actors.Count >= MaxPlayers; }
            }
        }

        private static readonly List<ServerRoom> rooms = new List<ServerRoom>();

        // Forgets every room (for tests that start over).
        internal static void Reset()
        {
            rooms.Clear();
        }

        internal static void CreateRoom(LoadBalancingClient client, string name, RoomOptions options, string[] expectedUsers)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = Guid.NewGuid().ToString();
            }
            if (rooms.Any(r => r.Name == name))
            {
                Fail(client, OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists, "A game with this name already exists");
                return;
            }
            var room = new ServerRoom
            {
                Name = name,
                IsOpen = options.IsOpen,
                IsVisible = options.IsVisible,
                MaxPlayers = options.MaxPlayers,
                ExpectedUsers = expectedUsers
            };
            room.Properties.MergeStringKeys(options.CustomRoomProperties);
            rooms.Add(room);
            Enter(client, room, OperationCode.CreateGame);
        }

        internal static void JoinRoom(LoadBalancingClient client, string name)
        {
            var room = rooms.FirstOrDefault(r => r.Name == name);
            if (room == null)
            {
                Fail(client, OperationCode.JoinGame, ErrorCode.GameDoesNotExist, "Game does not exist");
            }
            else if (!room.IsOpen)
            {
                Fail(client, OperationCode.JoinGame, ErrorCode.GameClosed, "Game closed");
            }
            else if (room.IsFull)
            {
                Fail(client, OperationCode.JoinGame, ErrorCode.GameFull, "Game full");
            }
            else
            {
                Enter(client, room, OperationCode.JoinGame);
            }
        }

        internal static void JoinRandomRoom(LoadBalancingClient client, Hashtable expectedProperties, byte expectedMaxPlayers)
        {
            var room = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && (expectedProperties == null || expectedProperties.All(e => Equals(r.Properties[e.Key], e.Value))));
            if (room == null)
            {
                Fail(client, OperationCode.JoinRandomGame, ErrorCode.NoRandomMatchFound, "No match found");
                return;
            }
            Enter(client, room, OperationCode.JoinRandomGame);
        }

        // Takes the client out of its room; the others get a Leave event, an empty room closes. False when it was in none.
        internal static bool Leave(LoadBalancingClient client)
        {
            ServerRoom room;
            int actorNr;
            if (!FindActor(client, out room, out actorNr))
            {
                return false;
            }
            room.Actors.Remove(actorNr);
            room.ActorProperties.Remove(actorNr);
            if (room.Actors.Count == 0)
            {
                rooms.Remove(room);
                return true;
            }
            foreach (var member in room.Actors.Values)
            {
                var leaveEvent = new EventData { Code = EventCode.Leave };
                leaveEvent[ParameterCode.ActorNr] = actorNr;
                leaveEvent[ParameterCode.MasterClientId] = room.MasterClientId;
                member.Deliver(leaveEvent);
            }
            return true;
        }

        internal static bool RaiseEvent(LoadBalancingClient sender, byte eventCode, object content, RaiseEventOptions options)
        {
            ServerRoom room;
            int senderNr;
            if (!FindActor(sender, out room, out senderNr))
            {
                return false;
            }
            foreach (var actor in room.Actors)
            {
                // Only Receivers is read here; Photon's RaiseEventOptions also steers delivery by
                // target actors, interest group and caching, which this server ignores.
                var receives = options.Receivers == ReceiverGroup.All
                    || (options.Receivers == ReceiverGroup.Others && actor.Key != senderNr)
                    || (options.Receivers == ReceiverGroup.MasterClient && actor.Key == room.MasterClientId);
                if (!receives)
                {
                    continue;
                }
                var photonEvent = new EventData { Code = eventCode };
                if (content != null)
                {
                    photonEvent[ParameterCode.Data] = content;
                }
                photonEvent[ParameterCode.ActorNr] = senderNr;
                actor.Value.Deliver(photonEvent);
            }
            return true;
        }

        // targetActorNr 0 means the room's properties. The other clients in the room get a PropertiesChanged event.
        internal static void SetProperties(LoadBalancingClient sender, int targetActorNr, Hashtable properties)
        {
            ServerRoom room;
            int senderNr;
            if (!FindActor(sender, out room, out senderNr))
            {
                return;
            }
            if (targetActorNr == 0)
            {
                room.Properties.MergeStringKeys(properties);
            }
            else if (room.ActorProperties.ContainsKey(targetActorNr))
            {
                room.ActorProperties[targetActorNr].MergeStringKeys(properties);
            }
            else
            {
                return;
            }
            foreach (var actor in room.Actors.Where(a => a.Key != senderNr))
            {
                var changed = new EventData { Code = EventCode.PropertiesChanged };
                changed[ParameterCode.ActorNr] = senderNr;
                changed[ParameterCode.TargetActorNr] = targetActorNr;
                changed[ParameterCode.Properties] = properties.Copy();
                actor.Value.Deliver(changed);
            }
        }

        private static void Enter(LoadBalancingClient client, ServerRoom room, byte operationCode)
        {
            var actorNr = ++room.LastActorNr;
            var actorProperties = client.LocalPlayer.CustomProperties.Copy();
            actorProperties[ActorProperties.PlayerName] = client.LocalPlayer.NickName;

            var others = new Hashtable();
            foreach (var pair in room.ActorProperties)
            {
                others[pair.Key] = pair.Value.Copy();
            }
            room.Actors.Add(actorNr, client);
            room.ActorProperties.Add(actorNr, actorProperties);

            var gameProperties = room.Properties.Copy();
            gameProperties[GamePropertyKey.IsOpen] = room.IsOpen;
            gameProperties[GamePropertyKey.IsVisible] = room.IsVisible;
            gameProperties[GamePropertyKey.MaxPlayers] = room.MaxPlayers;

            var response = new OperationResponse { OperationCode = operationCode };
            response[ParameterCode.RoomName] = room.Name;
            response[ParameterCode.ActorNr] = actorNr;
            response[ParameterCode.MasterClientId] = room.MasterClientId;
            response[ParameterCode.GameProperties] = gameProperties;
            response[ParameterCode.PlayerProperties] = others;
            response[ParameterCode.ExpectedUsers] = room.ExpectedUsers;
            client.Deliver(response);

            // Everyone inside, the newcomer too, gets its Join event.
            var actorList = room.Actors.Keys.ToArray();
            foreach (var member in room.Actors.Values)
            {
                var joinEvent = new EventData { Code = EventCode.Join };
                joinEvent[ParameterCode.ActorNr] = actorNr;
                joinEvent[ParameterCode.PlayerProperties] = actorProperties.Copy();
                joinEvent[ParameterCode.ActorList] = actorList;
                member.Deliver(joinEvent);
            }
        }

        private static void Fail(LoadBalancingClient client, byte operationCode, short returnCode, string message)
        {
            client.Deliver(new OperationResponse { OperationCode = operationCode, ReturnCode = returnCode, DebugMessage = message });
        }

        private static bool FindActor(LoadBalancingClient client, out ServerRoom room, out int actorNr)
        {
            foreach (var candidate in rooms)
            {
                foreach (var actor in candidate.Actors)
                {
                    if (actor.Value == client)
                    {
                        room = candidate;
                        actorNr = actor.Key;
                        return true;
                    }
                }
            }
            room = null;
            actorNr = 0;
            return false;
        }
    }
}
