using DalriVex.FSM;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Joins a room for the RoomSettings of args[0]: offline a room of its own; online an open room
    /// of the same map and game type, else a new one.
    /// </summary>
    [State("JoinRoomState")]
    class JoinRoomState : State
    {
        private RoomSettings settings;
        private bool creating;

        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- JoinRoomState ---------");
            Data = Main.Instance.Data;
            base.Enter(prevState, args);
            settings = (RoomSettings)args[0];
            var client = Main.Instance.PhotonClient;
            client.OnJoinRoom += OnJoinRoom;
            creating = Main.Instance.IsOfflineMode;
            if (creating)
            {
                client.OpCreateRoom(string.Empty, settings.GetRoomOptions(), settings.Lobby);
                return null;
            }
            var expected = new Hashtable { { "MapKey", settings.MapKey }, { "GameType", (int)settings.GameType }, { "Opened", true } };
            if (client.State != ClientState.JoinedLobby || !client.OpJoinRandomRoom(expected, 4))
                Fail();
            return null;
        }

        public override void Service()
        {
            base.Service();
            // Back in the lobby without a room: no room matched, so one is made; if that fails too,
            // the join has failed.
            var client = Main.Instance.PhotonClient;
            if (settings == null || Main.Instance.IsOfflineMode || client.State != ClientState.JoinedLobby || client.CurrentRoom != null)
                return;
            if (creating || !client.OpCreateRoom(string.Empty, settings.GetRoomOptions(), settings.Lobby))
                Fail();
            creating = true;
        }

        private void Fail()
        {
            settings = null;
            Main.Send(MessageBox.Events.MessageBoxShow, this, MessageContent.GetWindow(MessageBox.Ids.FatalMsgBox, L._("connection_problem"), "ok"));
        }

        void OnJoinRoom()
        {
            Main.Instance.PhotonClient.OnJoinRoom -= OnJoinRoom;
            var room = Main.Instance.PhotonClient.CurrentRoom;
            // Offline the local player is alone in the room; online the master starts it from
            // CombatState once others have had time to join.
            if (Main.Instance.IsOfflineMode)
                room.StartGame();
            SceneLoadingFader.Hide();
            Parent.ChangeState("CombatState", room);
        }

        public override string Event(string name, params object[] args)
        {
            if (name == MessageBox.Events.MessageBoxClosed && args[0].ToString() == MessageBox.Ids.FatalMsgBox)
                return "HangarState";
            return base.Event(name, args);
        }

        public override string Exit(string nextState, params object[] args)
        {
            settings = null;
            Main.Instance.PhotonClient.OnJoinRoom -= OnJoinRoom;
            return base.Exit(nextState, args);
        }
    }
}
