/*
 * Tracks experience within the current level for an owner that keeps its own level, which this
 * class reaches only through delegates passed to Config. Config must run before any member that
 * reads exp, because it supplies the level getter and setter, the level cap and the interval list,
 * and it rebuilds raw exp from the saved fraction. AddExp moves exp across level boundaries in
 * both directions and reports each change with the seconds gathered by the session timer. Only the
 * fraction of the cap is saved, so exp rescales if a level's cap changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DalriVex.Center.SimpleJSON;

using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character
{
    public class ExpContainer : BaseSaveObject
    {
        /// <summary>
        /// Highest level the owner may reach; AddExp stops gaining levels there and caps exp
        /// instead.
        /// </summary>
        private Func<int> maxLevel;

        /// <summary>
        /// Exp as a fraction of the current cap, refreshed by GetJsonData before saving and read
        /// back by Config.
        /// </summary>
        [SaveValue] private ProtectedDouble expProgressStored;

        /// <summary>
        /// Seconds gathered by SessionEnd since the last level change; AddExp resets it to 0 after
        /// each reported change.
        /// </summary>
        [SaveValue] private double sessionDuration;

        private DateTime sessionStartTime;

        private bool sessionStarted;

        public ExpContainer()
        {
        }

        private Func<int> GetLevel { get; set; }

        private Action<int> SetLevel { get; set; }

        /// <summary>
        /// level, seconds 
        /// </summary>
        private Action<int, double> OnLevelUpEvent { get; set; }

        public string DisplayExpText
        {
            get { return string.Format("{0}/{1}", DisplayExp, DisplayExpCap); }
        }

        public int DisplayExp
        {
            get { return exp.Value; }
        }

        public int DisplayExpCap
        {
            get { return CurExpCap; }
        }

        public double ExpProgress
        {
            // Example: exp 50 with a cap of 200 gives 0.25; the result is kept between 0 and 1.
            get { return Math.Max(0, Math.Min(1, exp.Value / (float)CurrentExpRecord.Delta)); }
        }

        public List<IExpInterval> IntervalList { get; set; }

        public int Exp
        {
            get { return exp.Value; }
        }

        private ProtectedInt exp = new ProtectedInt();

        public IExpInterval CurrentExpRecord
        {
            get
            {
                // The level is the index, limited to maxLevel-1 and to the last list index: with
                // maxLevel 30, level 30 and ten intervals, the index is 9.
                var curExpRecord = IntervalList.ElementAtOrDefault(Mathf.Clamp(Math.Min(Math.Max(0, maxLevel() - 1), GetLevel()), 0, IntervalList.Count - 1));
                if (curExpRecord != null)
                {
                    return curExpRecord;
                }
                throw new Exception("Fail to get leveling data for level " + GetLevel());
            }
        }

        public int CurExpCap
        {
            get { return CurrentExpRecord.Delta; }
        }

        internal void Config(Func<int> maxLevel, Func<int> getLevel, Action<int> setLevel, Action<int, double> onLevelUpEvent, List<IExpInterval> intervalList)
        {
            this.maxLevel = maxLevel;
            GetLevel = getLevel;
            SetLevel = setLevel;
            OnLevelUpEvent = onLevelUpEvent;
            IntervalList = intervalList;
            // Example: a saved fraction of 0.25 with a cap of 200 gives exp 50.
            exp = new ProtectedInt((int)Math.Round(CurrentExpRecord.Delta * (double)expProgressStored));
            if (exp < 0)
            {
                exp = 0;
            }
        }

        public void SessionStart()
        {
            sessionStartTime = DateTime.UtcNow;
            sessionStarted = true;
        }

        public void SessionEnd()
        {
            if (!sessionStarted)
                return;

            // Restarting the timer after adding the elapsed time keeps the same seconds from being
            // counted twice.
            sessionDuration += (DateTime.UtcNow - sessionStartTime).TotalSeconds;
            SessionStart();
        }

        internal void SetExp(int value)
        {
            exp.Value = value;
        }

        internal void AddExp(int value)
        {
            exp.Value += value;
            // Each pass moves one level, so SetLevel must change what GetLevel returns. Example:
            // level 3, cap 100, exp 80 plus 150 is 230, which gives level 4 with 130; if level 4's
            // cap is 120, that gives level 5 with 10, then the loop stops.
            for (;;) //levelup
            {
                var delta = CurExpCap;
                var curLevel = GetLevel();
                
                // At the maximum level, or on a level without an interval (an empty exp cell), the
                // exp stays within the cap and no level is gained.
                if (exp.Value >= delta && (curLevel >= maxLevel() || delta <= 0))
                {
                    exp.Value = Math.Max(0, delta);
                    break;
                }

                if (exp.Value >= delta)
                {
                    SetLevel(++curLevel);
                    exp.Value -= delta;
                }
                else if (exp.Value < 0)
                {
                    // Falling below zero drops a level and adds that lower level's cap, which
                    // CurExpCap reads after SetLevel.
                    SetLevel(--curLevel);
                    exp.Value += CurExpCap;
                }
                else
                {
                    break;
                }
                // Closes the session first, so the reported duration covers time up to this level
                // change.
                SessionEnd();
                if (OnLevelUpEvent != null)
                {
                    OnLevelUpEvent(curLevel, sessionDuration);
                }
                else
                {
                    Debug.LogWarning("OnLevelUpEvent is null");
                }
                sessionDuration = 0;
            }
        }

        public override JSONObject GetJsonData()
        {
            // Stores the current fraction, because raw exp itself is not a saved field.
            expProgressStored = new ProtectedDouble(ExpProgress);
            return base.GetJsonData();
        }
    }
}
