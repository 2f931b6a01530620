using System.Linq;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Loads the combat scene for the chosen map and game type, then joins a room.
    /// </summary>
    [State("EnterGameState")]
    class EnterGameState : State
    {
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- EnterGameState ---------");
            Data = Main.Instance.Data;
            SceneLoadingFader.Show();
            // The offline client is made anew for each offline match.
            if (Main.Instance.IsOfflineMode)
                Main.Instance.InitClient();
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene(3);
            return base.Enter(prevState, args);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex != 3)
                return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            var gameType = Data.Get<GameTypeInfo>("mission_gametype").Type;
            var settings = new RoomSettings()
            {
                MapKey = MapKeyFor(Data.Get<Map>("current_selected_map").Key, gameType),
                GameType = gameType
            };
            Parent.ChangeState("JoinRoomState", settings);
        }

        /// <summary>
        /// The "random" entry of the map list stands for one of the open maps fit for the game type.
        /// </summary>
        internal static string MapKeyFor(string mapKey, GameTypeEnum gameType)
        {
            if (mapKey != "random")
                return mapKey;
            var team = Helper.IsTeamGametype(gameType);
            var maps = StuffHolder.Maps.Where(o => o.Enabled && o.Key != mapKey && (team ? o.TeamEligible : o.SoloEligible)).ToList();
            return maps[Random.Range(0, maps.Count)].Key;
        }

        public override string Exit(string nextState, params object[] args)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            return base.Exit(nextState, args);
        }
    }
}
