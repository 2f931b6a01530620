/*
 * Fills a two-sided team score header from the end-of-game stats in the model. It is shown only
 * for team deathmatch and conquest; otherwise it stays hidden from Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    public class EndgameTeamsHeader : BaseBindableBehaviour {

        public Text LeftText;
        public Image LeftImage;
        public Text RightText;
        public Image RightImage;

        Color red = new Color(1,0,0,1);
        Color blue = new Color(0, 0, 1, 1);

        void Start () {
            BindChangeField("update_end_game_stats", new ActionEvent(UpdateEndGameStats));
            gameObject.SetActive(false);
            UpdateEndGameStats();
        }

        void UpdateEndGameStats ()
        {
            EndGameStat stats = Model.Get("update_end_game_stats",null) as EndGameStat;
            if (stats == null) return;
            if (stats.gameType != GameTypeEnum.TeamDeathmatch && stats.gameType != GameTypeEnum.Conquest) return;
            gameObject.SetActive(true);

            int local_team = stats.localPlayer.team;
            // Teams are numbered 1 and 2 here; any local team other than 1 makes the opponent 1.
            int other_team = (stats.localPlayer.team == 1 ? 2 : 1);

            // The first listed player's team takes the left side, and the local team is always
            // blue. For local team 2 with the first player on team 1, team 1's score goes left in
            // red and team 2's right in blue.
            if(stats.localPlayer.team == stats.players.First().team)
            {
                LeftText.text = stats.teamScore[local_team].ToString();
                LeftImage.color = blue;

                RightText.text = stats.teamScore[other_team].ToString();
                RightImage.color = red;
            }
            else
            {
                LeftText.text = stats.teamScore[other_team].ToString();
                LeftImage.color = red;

                RightText.text = stats.teamScore[local_team].ToString();
                RightImage.color = blue;
            }
        }
    }
}
