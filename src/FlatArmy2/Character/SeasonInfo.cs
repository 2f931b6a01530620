/*
 * Saved per-season state: the number of games played and whether the season reward was taken, with
 * the season counted as started once one game is recorded.
 */
using System;
using UnityEngine;
using DalriVex.Center.SimpleJSON;
using DalriVex.Center;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Character
{
    [Serializable]
    public class SeasonInfo : BaseSaveObject
    {
        [SaveValue]
        public int GameCount;

        [SaveValue]
        public bool IsGetReward;

        public bool IsStarted
        {
            get
            {
                return GameCount > 0;
            }
        }

        public override string ToString()
        {
            return string.Format("[SeasonInfo] GameCount:{0} ISGetReward:{1}", GameCount, IsGetReward);
        }
    }
}
