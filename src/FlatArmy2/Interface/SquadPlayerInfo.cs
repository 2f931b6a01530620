/*
 * Per-player squad state: nickname, status, team and level. A timestamp marks the player timed out
 * after more than 3 seconds of game time without SetUpdateTime.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2.Interface
{
    public class SquadPlayerInfo
    {
        public string Nickname { get; set; }
        public SquadPlayerStatusEnum Status { get; set; }
        public int Team { get; set; }
        public int Level { get; set; }

        /// <summary>
        /// Starts at 0, so a player who was never stamped reads as timed out once game time passes
        /// 3 seconds.
        /// </summary>
        private float lastUpdateTime;
        public bool IsTimedOut {
            get {
                return (Time.time - lastUpdateTime) > 3.0f;
            }
        }

        public void SetUpdateTime()
        {
            lastUpdateTime = Time.time;
        }

        public override string ToString()
        {
            return string.Format("{0} : {1}, {2}", Nickname, Status, Team);
        }
    }
}
