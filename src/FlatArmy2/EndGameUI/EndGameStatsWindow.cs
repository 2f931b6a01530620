/*
 * Hosts the end-of-match screens: the players list, the personal stats window and the chest
 * window, switched by model events. The panel itself shows only while combat_panel_value is Score.
 * Stats arrive through the update_end_game_stats field, and a loading object stays visible until
 * they are present. The next and exit button events close the chest window, which is where its
 * reward analytics get logged. Reporting a player goes through a yes/no message box, whose answer
 * comes back through messagebox_closed.
 */
using DalriVex.FlatArmy2.Character;
using UnityEngine;
using UnityEngine.UI;
namespace DalriVex.FlatArmy2.EndGameUI
{
    public class EndGameStatsWindow : BasePanel
    {
        [SerializeField]
        private GameObject loading;

        [SerializeField]
        private ChestWindow chestsWindow;

        [SerializeField]
        private PersonalGameStat personalStatsWindow;

        [SerializeField]
        private StatPlayersList statPlayers;

        private EndGamePlayerCard playerReportCard;
        private EndGameStat currentEndGameStats;
        protected override bool GetEnabled => Main.Instance.Data.Get<CombatPanelEnum>("combat_panel_value") == CombatPanelEnum.Score;

        protected override string GetBindKey => "combat_panel_value";

        protected override void Start()
        {
            base.Start();

            chestsWindow.gameObject.SetActive(false);
            personalStatsWindow.gameObject.SetActive(false);
            statPlayers.gameObject.SetActive(false);

            BindChangeField("update_end_game_stats", UpdateEndGameStats);
            BindEvent("close_endgame_stats_list", OnCloseEndGameStats);
            BindEvent("close_chests_window", OnCloseChests);
            BindEvent("clear_end_game_stats", ClearEndGameStats);
            BindEvent("messagebox_closed", MessageBoxClosed);

            BindEvent("next_button_state", ()=> {
                chestsWindow.Close();
            });
            BindEvent("exit_button_state", () => {
                chestsWindow.Close();
            });

            UpdateEndGameStats();
        }

        void OnCloseEndGameStats()
        {
            personalStatsWindow.Show();
            statPlayers.Close();
        }

        void OnCloseChests()
        {
            // The chests are fed the stats stored by the last update, so UpdateEndGameStats must
            // have found stats before this runs.
            chestsWindow.Show(currentEndGameStats);
            personalStatsWindow.Close();
        }

        void ClearEndGameStats()
        {
            loading.SetActive(true);
        }

        void OnReportPlayerClick(EndGamePlayerCard card)
        {
            // The card is kept until the message box answers, because the answer does not carry
            // the card.
            this.playerReportCard = card;
            Main.Send("messagebox_show", this, MessageContent.GetWindowYesNo("ask_report", L._("ask_report")));
        }

        void MessageBoxClosed(FSM.ZEventArgs args)
        {
            if (args.Args[0].ToString() == "ask_report" && (int)args.Args[1] == 0/*Ok*/)
            {
                // Only human players are sent to the abuse call, with their nickname and the last
                // room. The button is disabled for bots as well.
                if (!playerReportCard.isBot)
                {
                    WebClient.Abuse(playerReportCard.nickname.text, Main.Instance.Data.GetString("last_game_room"));
                }
                playerReportCard.reportButton.interactable = false;
            }
        }

        void UpdateEndGameStats()
        {
            ClearEndGameStats();

            currentEndGameStats = Model.Get("update_end_game_stats") as EndGameStat;

            // With no stats yet, the loading object set just above stays on.
            if (currentEndGameStats == null) return;

            loading.SetActive(false);

            statPlayers.Show(currentEndGameStats, this.OnReportPlayerClick);
        }

        protected override void OnActionButton(ActionButtonsEnum btn)
        {
            //Do nothing
        }

        protected override void OnDirectionButton(DirectionButtonsEnum dir)
        {
            //Do nothing
        }
    }
}
