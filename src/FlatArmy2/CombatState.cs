using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The match in the room of args[0]. Leaving goes back to the hangar; the end of the match
    /// goes to RewardState (GameRoom.OnEndGame).
    /// </summary>
    [State("CombatState")]
    class CombatState : State
    {
        private float enteredAt;

        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- CombatState ---------");
            Data = Main.Instance.Data;
            Analytics.LogScreen("Combat");
            enteredAt = Time.time;
            return base.Enter(prevState, args);
        }

        public override void Service()
        {
            base.Service();
            // The master keeps a room that is still open for the matchmaking time, or until it is
            // full, then starts the match.
            var room = Main.Instance.PhotonClient.CurrentRoom;
            if (room != null && room.GameStatus == GameRoom.GameStatusEnum.WaitForOtherPlayers && room.GetCustomProperty<bool>("Opened", false)
                && Main.Instance.PhotonClient.LocalPlayer.IsMasterClient
                && (room.PlayerCount >= room.MaxPlayers || Time.time - enteredAt >= StuffHolder.Stats.MatchmakingDuration))
                room.StartGame();
        }

        public override string Event(string name, params object[] args)
        {
            switch (name)
            {
                case "back":
                    // Back closes the leave prompt when it is open, else opens it.
                    if (Data.GetString(MessageBox.Fields.CurrentId) == "leave")
                        Main.Send(MessageBox.Events.MessageBoxButtonNoClosed);
                    else
                        Main.Send("open_exit_window");
                    break;
                case "start_respawn_process":
                    Main.Instance.PhotonClient.LocalPlayer.DoRespawn();
                    break;
                case "open_exit_window":
                    Main.Send(MessageBox.Events.MessageBoxShow, this, MessageContent.GetWindowYesNo("leave", L._("leaving_game")));
                    break;
                case "messagebox_closed":
                    if (args[0].ToString() == MessageBox.Ids.FatalMsgBox)
                        return Leave();
                    // Button index 0 confirms leaving.
                    if (args[0].ToString() == "leave" && (int)args[1] == 0)
                        return Leave();
                    break;
            }
            return base.Event(name, args);
        }

        private string Leave()
        {
            var client = Main.Instance.PhotonClient;
            if (client != null && client.CurrentRoom != null)
            {
                client.OpLeaveRoom();
                client.CurrentRoom.OnLeaveGame();
            }
            SceneLoadingFader.Show();
            return "HangarState";
        }
    }
}
