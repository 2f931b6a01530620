/*
 * Starts the offline tutorial match. Enter builds tutorial character data, marks the mode offline,
 * hooks scene-load and room-join callbacks, and loads the scene at build index 3. When a scene
 * loads, a tutorial room is created; joining it starts the game and hides the loading fader.
 * Confirming the exit dialog leads to RegistrationState through OnSkipTutor, and a fatal message
 * box goes to LoadDataState. Exit unhooks both callbacks, makes every sticker button visible with
 * no guide direction, and leaves the room.
 */
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using System;
using UnityEngine.SceneManagement;

namespace DalriVex.FlatArmy2
{
    [State("TutorialCombatState")]
    class TutorialCombatState : State
    {
        public static string p3 = "KEY_PART_3";
        /// <summary>
        /// Map key for the tutorial room created in OnSceneLoaded.
        /// </summary>
        const string tutorialLevelName = "tutorial_level";

        #region main

        public override string Enter(string prevState, params object[] args)
        {
            UnityEngine.Debug.Log("--------- TutorialCombatState ---------");
            CharacterData.MakeTutorialData();
            CharacterDataLayer.SetCharacterData(CharacterData.Instance);
            // Subscribed before LoadScene so the load is caught. The handler stays registered
            // until Exit, so any scene loaded before then also creates a room.
            SceneManager.sceneLoaded += OnSceneLoaded;
            Data = Main.Instance.Data;
            SceneLoadingFader.Show();

            Data.Set("weapon_select_panel_state", false);
            Main.Instance.InitClient();

            Data.Set("selected_online_status", CombatModeEnum.Offline);
            Main.Instance.PhotonClient.OnJoinRoom += OnJoinRoom;
            Data.Set("debug_info", String.Empty);

            SceneManager.LoadScene(3);
            return base.Enter(prevState, args);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The room settings fix both the map and the Tutorial game type; the room is created
            // with an empty name.
            var settings = new RoomSettings()
            {
                MapKey = tutorialLevelName,
                GameType = GameTypeEnum.Tutorial
            };
            Main.Instance.PhotonClient.OpCreateRoom(String.Empty, settings.GetRoomOptions(), settings.Lobby);
        }

        void OnJoinRoom()
        {
            // Starting the game waits for the room join instead of running directly after
            // creation, so the fader stays up until then.
            Main.Instance.PhotonClient.CurrentRoom.StartGame(true);
            SceneLoadingFader.Hide();
            UnityEngine.Debug.Log("OnJoinRoom");
        }

        public override string Exit(string nextState, params object[] args)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Main.Instance.PhotonClient.OnJoinRoom -= OnJoinRoom;
            // Every StickerType value is reset, whatever state follows.
            foreach (var stickerType in Helper.GetEnumValues<StickerType>())
            {
                Main.Instance.Data.Set(StickerButtonControl.GetVisibleDataname(stickerType), true);
                Main.Instance.Data.Set(StickerButtonControl.GetGuideDataname(stickerType), GuideDirectionEnum.None);
            }
            Main.Instance.PhotonClient.OpLeaveRoom();
            return base.Exit(nextState, args);
        }

        public override string Event(string name, params object[] args)
        {
            switch (name)
            {
                case "back":
                    {
                        // Back acts only when the leave dialog is the current message box, and
                        // then closes it; otherwise it just falls through to base.Event.
                        if (Main.Instance.Data.GetString("current_messagebox_id") == "leave")
                        {
                            //  если в данное время уже отображается окно выхода - то закрыть его
                            Main.Send("messagebox_button_NO_closed");
                        }
                    }
                    break;
                case "open_exit_window":
                    {
                        //  открыть окно выхода
                        Main.Send("messagebox_show", this, MessageContent.GetWindowYesNo("leave", L._("leaving_game")));
                    }
                    break;
                case "messagebox_closed":
                    {
                        if (args[0].ToString() == "fatal")
                        {
                            return "LoadDataState";
                        }

                        // Button index 0 on the leave dialog skips the tutorial.
                        if (args[0].ToString() == "leave" && (int)args[1] == 0)
                        {
                            return OnSkipTutor();
                        }
                    }
                    break;
            }
            return base.Event(name, args);
        }

        private string OnSkipTutor()
        {
            // The room is left only when both the client and a current room exist; either way the
            // registration state is returned.
            if (Main.Instance.PhotonClient != null && Main.Instance.PhotonClient.CurrentRoom != null)
            {
                Main.Instance.PhotonClient.OpLeaveRoom();
                Main.Instance.PhotonClient.CurrentRoom.OnLeaveGame();
            }

            return "RegistrationState";
        }

        public override void Service()
        {
            base.Service();
        }

        #endregion
    }
}
