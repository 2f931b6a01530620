using System.Linq;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FSM;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Takes the squad of args[0] (SquadGameInfo) into its room: the master makes the room named
    /// in the squad info for the squad's players, the others join it by name.
    /// </summary>
    [State("JoinSquadRoomState")]
    class JoinSquadRoomState : State
    {
        private SquadGameInfo gameInfo;
        private bool joining;

        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- JoinSquadRoomState ---------");
            Data = Main.Instance.Data;
            gameInfo = (SquadGameInfo)args[0];
            joining = false;
            // Kept for the way back to the squad after the match.
            Data.Set(SquadSetupState.GameInfo, gameInfo);
            SceneLoadingFader.Show();
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene(3);
            return base.Enter(prevState, args);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex != 3)
                return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            // Rooms are made and joined from the lobby only: without it the join fails as
            // JoinRoomState's does.
            if (Main.Instance.PhotonClient.State != ClientState.JoinedLobby)
            {
                Main.Send(MessageBox.Events.MessageBoxShow, this, MessageContent.GetWindow(MessageBox.Ids.FatalMsgBox, L._("connection_problem"), "ok"));
                return;
            }
            Main.Instance.PhotonClient.OnJoinRoom += OnJoinRoom;
            joining = true;
            TryJoin();
        }

        /// <summary>
        /// Asked again from the lobby until the room is entered: a member may come before the
        /// master has made it.
        /// </summary>
        [TimersManager.Timer(1f)]
        void TryJoin()
        {
            var client = Main.Instance.PhotonClient;
            if (!joining || client.State != ClientState.JoinedLobby || client.CurrentRoom != null)
                return;
            if (!gameInfo.IsMaster)
            {
                client.OpJoinRoom(gameInfo.RoomName);
                return;
            }
            var settings = new RoomSettings()
            {
                MapKey = EnterGameState.MapKeyFor(gameInfo.MapKey, gameInfo.GameType),
                GameType = gameInfo.GameType,
                ExpectedFriends = gameInfo.Players.ToArray()
            };
            client.OpCreateRoom(gameInfo.RoomName, settings.GetRoomOptions(), settings.Lobby, gameInfo.Players.Select(o => o.Nickname).ToArray());
        }

        void OnJoinRoom()
        {
            Main.Instance.PhotonClient.OnJoinRoom -= OnJoinRoom;
            joining = false;
            var room = Main.Instance.PhotonClient.CurrentRoom;
            if (Main.Instance.PhotonClient.LocalPlayer.IsMasterClient)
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
            joining = false;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Main.Instance.PhotonClient.OnJoinRoom -= OnJoinRoom;
            return base.Exit(nextState, args);
        }
    }
}
