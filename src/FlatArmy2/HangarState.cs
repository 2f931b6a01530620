using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// The hangar scene with its panels. "play" starts a match in the chosen combat mode: with
    /// friends through the squad setup, otherwise at once.
    /// </summary>
    [State("HangarState")]
    class HangarState : State
    {
        public override string Enter(string prevState, params object[] args)
        {
            Debug.Log("--------- HangarState ---------");
            Data = Main.Instance.Data;
            Data.Set(SquadSetupState.GameInfo, null);
            // The mission panel's selectors offer the enabled game types and maps open at the
            // player's level.
            var level = (int)CharacterData.Instance.Info.Level;
            Offer("mission_gametype", StuffHolder.GameTypes.Where(o => o.Enabled && o.Type != GameTypeEnum.Tutorial && StuffHolder.GameTypeLevel(o.Type) <= level).Cast<ISelectorItem>().ToList());
            Offer("current_selected_map", StuffHolder.Maps.Where(o => o.Enabled && o.MinLevel <= level).Cast<ISelectorItem>().ToList());
            Main.Instance.PanelSelect(PanelEnum.MainScreen);
            Analytics.LogScreen("Hangar");

            if (SceneManager.GetActiveScene().buildIndex == 2)
            {
                SceneLoadingFader.Hide();
                // The level-ups and Elo rewards of the last match.
                Main.Send(LevelupPopupWindow.Events.OpenLevelupPopupWindow, null);
            }
            else
            {
                SceneLoadingFader.Show();
                SceneManager.sceneLoaded += OnSceneLoaded;
                SceneManager.LoadScene(2);
            }
            return base.Enter(prevState, args);
        }

        /// <summary>
        /// A selector's new list keeps its choice where the list holds it; until one is chosen,
        /// or when the choice is not there, the first item.
        /// </summary>
        void Offer(string dataName, List<ISelectorItem> values)
        {
            var index = Mathf.Max(0, values.IndexOf(Data.Get(dataName) as ISelectorItem));
            Data.Set(ListItemSelector.ValuesDataname(dataName), values);
            Data.Set(ListItemSelector.IndexDataname(dataName), index);
            Data.Set(dataName, values.ElementAtOrDefault(index));
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex != 2)
                return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneLoadingFader.Hide();
            Main.Send(LevelupPopupWindow.Events.OpenLevelupPopupWindow, null);
        }

        public override string Exit(string nextState, params object[] args)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            return base.Exit(nextState, args);
        }

        public override string Event(string name, params object[] args)
        {
            switch (name)
            {
                case "play":
                    if (Data.Get("selected_online_status", CombatModeEnum.Online) == CombatModeEnum.Friends)
                    {
                        Main.Instance.PanelSelect(PanelEnum.TeamSetupCombat);
                        return "SquadSetupState";
                    }
                    return "EnterGameState";
                case "set_mission_type_tab":
                    Data.Set("selected_online_status", (CombatModeEnum)args[0]);
                    break;
                case "back":
                    if (Main.Instance.CurrentPanel != PanelEnum.MainScreen)
                        Main.Instance.PanelSelect(PanelEnum.MainScreen);
                    break;
                case "reset_credentials_btn":
                    AccountManager.ClearCurrentSaveData();
                    return "LoadDataState";
                case "messagebox_closed":
                    // Yes (index 0) to a squad invite joins that squad.
                    if (args[0].ToString() == MessageBox.Ids.InviteQuestion && (int)args[1] == 0)
                    {
                        Main.Instance.PanelSelect(PanelEnum.TeamSetupCombat);
                        Parent.ChangeState("SquadSetupState", (SquadGameInfo)args[2]);
                        return string.Empty;
                    }
                    break;
            }
            return base.Event(name, args);
        }
    }
}
