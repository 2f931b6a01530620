/*
 * Holds a player's match statistics as counters plus private hit and miss tallies, and turns those
 * tallies into a display accuracy string whenever LoadFromJson runs. UpdateAccuracy only adds to
 * the tallies, so the string reflects new shots only after the next load.
 */
using System;
using DalriVex.Center;
using DalriVex.Center.SimpleJSON;
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
    [Serializable]
    public class ProfileInfo : BaseSaveObject
    {
        [SaveValue]
        public int games;
        [SaveValue]
        public int ratingGames;
        [SaveValue]
        public int kills;
        [SaveValue]
        public int deaths;
        [SaveValue]
        public int assists;
        [SaveValue]
        public int headshots;
        [SaveValue]
        public int killstreak;
        [SaveValue]
        int shootHits;
        [SaveValue]
        int shootMiss;

        public string accuracy = "0%";

        public override void LoadFromJson(JSONNode json)
        {
            base.LoadFromJson(json);

            // With no shots recorded the ratio would divide by zero, so a fixed "0%" is used.
            if (shootMiss == 0 && shootHits == 0)
            {
                accuracy = "0%";
            }
            else if (shootMiss == 0)
            {
                accuracy = "100%";
            }
            else
            {
                // For example, 3 hits and 1 miss give 0.75, formatted as "75.0%".
                accuracy = Mathf.Clamp01((float)shootHits / (shootMiss + shootHits)).ToString("0.0%");
            }
        }

        public void UpdateAccuracy(int shoots, bool isHit)
        {
            if (isHit) shootHits += shoots;
            else shootMiss += shoots;
        }

        public override string ToString()
        {
            return Helper.ToStringFull(this);
        }
    }
}
