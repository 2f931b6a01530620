/*
 * Runs the post-match screen. On entry it reads combat stats from the GameRoom passed as the first
 * argument and stores the room name and display flags in the shared Data store. It then either
 * sends the player to registration or the hangar, or applies the stats so the stats panel can show
 * them. Button events choose what follows: next game either returns to EnterGameState or loads a
 * scene and, once it arrives, resumes squad setup with the stored squad info, while exit goes to
 * the hangar. Exit clears the display flags and leaves the Photon room.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using DalriVex.FlatArmy2.Interface;

namespace DalriVex.FlatArmy2
{
    [State("RewardState")]
    class RewardState : State
    {
        /// <summary>
        /// Event names that Event compares against; of these, only RewardExitButton, NextGameButton
        /// and ExitButton are checked in this class.
        /// </summary>
        public static class Events
        {
            public const string VideoButton = "show_video_button";
            public const string RewardExitButton = "reward_exit_button";
            public const string CloseEndGameStatsList = "close_endgame_stats_list";
            public const string CloseChestsWindow = "close_chests_window";
            public const string ClearEndGameStats = "clear_end_game_stats";
            public const string NextGameButton = "next_button_state";
            public const string ExitButton = "exit_button_state";
        }

        /// <summary>
        /// Keys into the shared Data store; Enter and Exit write the same strings as literals, so
        /// renaming a constant here does not change what they write.
        /// </summary>
        public static class Fields
        {
            public const string LastGameRoomName = "last_game_room";
            public const string ShowTopPanel = "show_top_panel";
            public const string ShowEndGameStats = "show_end_game_stats";
            public const string EndGameStats = "update_end_game_stats";
            public const string LastRewards = "last_rewards";
        }

        /// <summary>
        /// args[0] must be a GameRoom: the as cast gives null for anything else, and the
        /// GetHashedName call on it then throws.
        /// </summary>
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- RewardState ---------");
            Data = Main.Instance.Data;
            Data.Set("last_game_room", (args[0] as GameRoom).GetHashedName());
            Data.Set("show_top_panel", true);
            Data.Set("last_rewards", new List<IDisplayItem>());
            // Sent before any early return, so the previous match's stats are cleared even when
            // Enter diverts to registration or the hangar.
            Data.EventManager.Invoke("clear_end_game_stats", this);

            Analytics.LogScreen("Reward");

            var stat = (args[0] as GameRoom).GetCombatStats();

            // This check runs before the stats flag is set, so a player who still needs
            // registration never sees the stats screen; the stats are read but not applied.
            if (CharacterData.Instance.TutorialNeedRegistration)
            {
                return "RegistrationState";
            }

            Data.Set("show_end_game_stats", true);
            Data.Set("combat_panel_value", CombatPanelEnum.Score);

            // With zero players nothing is applied, and the hangar state name is returned instead
            // of calling base Enter.
            if (stat.players.Count == 0)
            {
                Debug.LogWarning("Empty game stats. return to hangar");
                return "HangarState"; 
            }

            // Counts only entries whose isBot is false, so a room with 3 humans and 5 bots logs 3.
            Analytics.LogNetwork("Endgame", "HumansInRoom", stat.players.Count(o => !o.isBot));

            Data.Set("show_end_game_stats", true);
            // The ApplyCombatStats result is what the stats panel reads under this key; Exit sets
            // it back to null.
            Data.Set("update_end_game_stats", CharacterDataLayer.ApplyCombatStats(stat));
            return base.Enter(prevState, args);
        }

        public override string Exit(string nextState, params object[] args)
        {
            Data.Set("update_end_game_stats", null);
            Data.Set("show_end_game_stats", false);
            Data.Set("show_top_panel", false);
            // The room is left on every exit, whichever state comes next.
            Main.Instance.PhotonClient.OpLeaveRoom();
            return base.Exit(nextState, args);
        }

        /// <summary>
        /// Registered by the next-game branch of Event; it removes itself only when the scene at
        /// build index 2 arrives, so any other scene load leaves it in place.
        /// </summary>
        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex == 2)
            {
                SceneLoadingFader.Hide();
                SceneManager.sceneLoaded -= OnLevelFinishedLoading;

                // Squad setup resumes only while chat is connected, since the squad runs over chat
                // channels; otherwise the player gets a notification and is sent to the hangar.
                if (Main.Instance.Chat.IsConnected)
                {
                    var gameinfo = Main.Instance.Data.Get<SquadGameInfo>(SquadSetupState.GameInfo);
                    Main.Instance.PanelSelect(PanelEnum.TeamSetupCombat);
                    Main.Instance.StateMachine.ChangeState("SquadSetupState", gameinfo);
                }
                else
                {
                    Main.Send("messagebox_show", this, MessageContent.GetNotificationWindow( L._("ping_is_too_large")) );
                    Main.Instance.StateMachine.ChangeState("HangarState");
                }
            }
        }

        /// <summary>
        /// Returns a state name to switch to. The next-game branch returns String.Empty after
        /// starting the load, and the switch happens later through StateMachine.ChangeState in
        /// OnLevelFinishedLoading.
        /// </summary>
        public override string Event(string name, params object[] args)
        {
            if (name == "messagebox_closed" && args[0].ToString() == "fatal")
            {
                SceneLoadingFader.Show();
                return "HangarState";
            }

            // The registration diversion applies only to the reward exit button; if it does not
            // return, the name falls through to the checks below.
            if (name == Events.RewardExitButton)
            {
                if (CharacterData.Instance.TutorialNeedRegistration)
                {
                    return "RegistrationState";
                }
            }

            // Logging happens before the button handling, so during the tutorial a click is both
            // logged and acted on; the stage number is cast to TutorStatesEnum for its name.
            if (CharacterData.Instance.TutorialStage < 8)
            {
                if (name == Events.NextGameButton || name == Events.ExitButton)
                {
                    Analytics.LogTutorial(((TutorStatesEnum)CharacterData.Instance.TutorialStage).ToString(), (name == Events.ExitButton) ? "Exit" : "NextGame");
                }
            }

            if (name == Events.NextGameButton)
            {
                var gameinfo = Main.Instance.Data.Get<SquadGameInfo>(SquadSetupState.GameInfo);
               
                // No stored squad info means the match was not a squad game, so it returns to
                // EnterGameState without loading a scene.
                if (gameinfo == null)
                    return "EnterGameState";

                SceneLoadingFader.Show();
                // The handler is added before LoadSceneAsync starts, so its sceneLoaded event is
                // not missed.
                SceneManager.sceneLoaded += OnLevelFinishedLoading;
                SceneManager.LoadSceneAsync(2);
                return String.Empty;
            }
            else if (name == Events.ExitButton)
            {
                SceneLoadingFader.Show();
                return "HangarState";
            }

            return base.Event(name, args);
        }
    }
}
