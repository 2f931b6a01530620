/*
 * Shows a capture point's owner and capture progress. SetSide records the side and team, clears
 * progress, shows one of three marks and tints the dress material. Update shows the progress bar
 * renderer only while Progress is above zero. Progress is set from outside and reaches the bar's
 * material only when SetProgress or SetProgressSide is called.
 */
using DalriVex.FlatArmy2;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class CaptureFlagInfo : MonoBehaviour
    {
        public SideEnum Side { get; set; }
        public float Progress { get; set; }
        public int Team { get; set; }

        public void SetSide(SideEnum side, int team)
        {
            // The capture sound plays only for a real team change more than five seconds after
            // level load, so owners set at start stay silent.
            if (Time.timeSinceLevelLoad > 5 && Team != team)
            {
                SoundManager.PlayWorldSoundByName(gameObject, "mission/capture_flag", 1.0f);
            }
            Side = side;
            Team = team;
            Progress = 0;
            // Any side other than Ally or Enemy shows the gray mark.
            switch (side)
            {
                case SideEnum.Ally:
                    markBlue.SetActive(true);
                    markRed.SetActive(false);
                    markGray.SetActive(false);
                    dress.material.SetColor("_color_team", new Color(0, 0.33f, 1f, 0));
                    break;
                case SideEnum.Enemy:
                    markRed.SetActive(true);
                    markBlue.SetActive(false);
                    markGray.SetActive(false);
                    dress.material.SetColor("_color_team", Color.red);
                    break;
                default:
                    markRed.SetActive(false);
                    markBlue.SetActive(false);
                    markGray.SetActive(true);
                    dress.material.SetColor("_color_team", Color.gray);
                    break;
            }
        }

        public Renderer dress;
        public Renderer progressBar;
        public GameObject markGray;
        public GameObject markBlue;
        public GameObject markRed;

        void Update()
        {
            // A negative Progress matches neither check and leaves the bar as it was.
            if (Progress == 0 && progressBar.enabled)
            {
                progressBar.enabled = false;
            }
            if (Progress > 0 && !progressBar.enabled)
            {
                progressBar.enabled = true;
            }
        }

        public void SetProgress()
        {
            // The value is inverted: Progress 0.25 is written as 0.75.
            progressBar.material.SetFloat("_progress", 1 - Progress);
        }

        public void SetProgressSide(SideEnum side)
        {
            SetProgress();
            switch (side)
            {
                case SideEnum.Ally:
                    progressBar.material.SetColor("_team_color",Color.blue);
                    break;
                case SideEnum.Enemy:
                    progressBar.material.SetColor("_team_color",Color.red);
                    break;
                // Other sides keep the bar's current team colour.
                default:
                    break;
            }
        }
    }
}
