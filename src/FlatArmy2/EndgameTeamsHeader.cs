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
            // Hidden until stats for a team mode arrive.
            gameObject.SetActive(false);
            UpdateEndGameStats();
        }

        void UpdateEndGameStats ()
        {
            EndGameStat es = Model.Get("update_end_game_stats",null) as EndGameStat;
            if (es == null) return;
            if (es.gameType != GameTypeEnum.TeamDeathmatch && es.gameType != GameTypeEnum.Conquest) return;
            gameObject.SetActive(true);

            int local_team = es.localPlayer.team;
            // Teams are numbered 1 and 2. Any local team other than 1 is paired against 1.
            int other_team = (es.localPlayer.team == 1 ? 2 : 1);

            // The local team is always blue. It sits on the left when it matches the first listed
            // player's team. An empty player list throws.
            if(es.localPlayer.team == es.players.First().team)
            {
                // teamScore is indexed by team number.
                LeftText.text = es.teamScore[local_team].ToString();
                LeftImage.color = blue;

                RightText.text = es.teamScore[other_team].ToString();
                RightImage.color = red;
            }
            else
            {
                LeftText.text = es.teamScore[other_team].ToString();
                LeftImage.color = red;

                RightText.text = es.teamScore[local_team].ToString();
                RightImage.color = blue;
            }
        }
    }
}
