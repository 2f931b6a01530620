/*
 * Tracks one quest task: the completion fraction is what gets saved, and on Load the action count
 * is rebuilt from it as fraction times the maximum. GetProgress and AddProgress use the maximum
 * that only Load sets. Session timing adds elapsed wall-clock seconds to the saved
 * sessionDuration.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
    public class QuestItem : BaseSaveObject
    {
        [SaveValue]
        public ProtectedInt TaskId;
        [SaveValue]
        ProtectedDouble progress;
        [SaveValue]
        public int GroupLevel;
        [SaveValue]
        public int PlayerLevel;
        [SaveValue]
        public double sessionDuration;

        ProtectedFloat questActions;
        ProtectedFloat questActionsMax;

        public Stuff.StuffTask stuffItem;

        System.DateTime sessionStartTime;
        bool sessionStarted;
        public string DisplayText
        {
            get { return L._("task_text_" + stuffItem.Type.ToString().ToLower()).ToUpper(); }
        }
        public double Progress
        {
            get
            {
                return progress.Value;
            }
        }

        public QuestItem()
        {
            questActions = new ProtectedFloat();
            progress = new ProtectedDouble();
            TaskId = new ProtectedInt();
        }

        /// <summary>
        /// With actionsMax 20 and a saved fraction of 0.35, questActions becomes 7 and GetProgress
        /// shows "7/20".
        /// </summary>
        public void Load(Stuff.StuffTask item, int actionsMax)
        {
            TaskId = item.Id;
            stuffItem = item;

            questActionsMax = new ProtectedFloat(actionsMax);
            questActions = new ProtectedFloat((float)(questActionsMax.Value * progress.Value));
        }

        public string GetProgress()
        {
            return string.Format("{0:d}/{1:d}", (int)questActions.Value, (int)questActionsMax.Value);
        }

        /// <summary>
        /// Only an action of the task's own type raises the counter, but the fraction is recomputed
        /// on every call and clamped to 0..1: with a maximum of 20, going from 7 to 12 actions sets
        /// progress to 0.6.
        /// </summary>
        public void AddProgress(ActionTypeEnum type, float value)
        {
            if ((stuffItem.Type == type))
            {
                questActions += value;
            }

            progress.Value = Mathf.Clamp01(questActions.Value / questActionsMax.Value);
        }

        public void SessionStart()
        {
            sessionStartTime = System.DateTime.UtcNow;
            sessionStarted = true;
        }
        /// <summary>
        /// Adds the seconds since the last start and then restarts the clock, so repeated calls
        /// each count only their own interval; without an earlier SessionStart nothing is added.
        /// </summary>
        public void SessionEnd()
        {
            if (!sessionStarted)
            {
                Debug.LogWarningFormat("Quest SessionEnd w/o SessionStart");
                return;
            }

            sessionDuration += (System.DateTime.UtcNow - sessionStartTime).TotalSeconds;
            SessionStart();
        }
    }
}
