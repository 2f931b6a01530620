/*
 * Shows the conquest panel and team scores from model values. Start registers handlers for three
 * model keys, then applies the panel state and the scores once. OnDestroy writes the keys back to
 * false or null.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2;
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    public class ConquestManager : BaseBindableBehaviour {

        public GameObject content;

        public Text redScore, blueScore;
        public Image[] marks;

        void Start()
        {
            BindChangeField("teams_score_text", new ActionEvent(OnScoreChange));
            BindChangeField("team_mark_colors", new ActionEvent(OnMarksChange));
            BindChangeField("conquest_panel_state", new ActionEvent(OnStateChange));
            OnStateChange();
            OnScoreChange();
        }

        void OnStateChange()
        {
            content.SetActive(Model.GetBool("conquest_panel_state",false));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Model.Set("conquest_panel_state", false);
            Model.Set("teams_score_text", null);
            Model.Set("team_mark_colors", null);
        }

        void OnScoreChange()
        {
            var scores = Model.Get<string[]>("teams_score_text");
            if (scores != null)
            {
                // scores needs at least two entries: index 0 goes to the red text and index 1 to
                // the blue. Null shows 0 for both.
                redScore.text = scores[0];
                blueScore.text = scores[1];
            }
            else
            {
                redScore.text = blueScore.text = "0";
            }
        }

        void OnMarksChange()
        {
            var colors = Model.Get<Color[]>("team_mark_colors");
            if(colors != null)
            {
                // Loops over colors, so colors must not be longer than marks; marks past its
                // length keep their current colour.
                for(int i = 0; i < colors.Length; i++)
                {
                    marks[i].color = colors[i];
                }
            }
            else
            {
                foreach(var m in marks)
                {
                    m.color = Color.white;
                }
            }
        }
    }
}
