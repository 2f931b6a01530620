/*
 * Holds a finished match's results as plain public fields: every player's stats, the local
 * player's entry, team scores, room details, the local player's kills, deaths, assists, headshots
 * and killstreak, and level, experience and rating values after the match. It has no logic or
 * constructor, so whatever fills it must set each field.
 */
namespace DalriVex.FlatArmy
{
    using System.Collections.Generic;
    using DalriVex.FlatArmy2.Character;

    public class EndGameStat
    {
        #region filed: players
        /// <summary>
        /// The list starts null, and nothing here requires localPlayer to be one of its entries.
        /// </summary>
        public List<EndGamePlayerStat> players;
        #endregion
        #region filed: localPlayer
        public EndGamePlayerStat localPlayer;
        #endregion
        #region filed: isOfflineMode
        public bool isOfflineMode;
        #endregion
        #region filed: teamScore
        /// <summary>
        /// Like players, the dictionary is null until assigned, so readers must check before
        /// looking up keys.
        /// </summary>
        public Dictionary<int, int> teamScore;
        #endregion
        #region filed: roomName
        public string roomName;
        #endregion
        #region filed: roomElo
        public float roomElo;
        #endregion
        #region filed: mapKey
        public string mapKey;
        #endregion
        #region filed: isMaster
        public bool isMaster;
        #endregion
        #region filed: kills
        public int kills;
        #endregion
        #region filed: deaths
        public int deaths;
        #endregion
        #region filed: assists
        public int assists;
        #endregion
        #region filed: headshots
        public int headshots;
        #endregion
        #region filed: killstreak
        public int killstreak;
        #endregion
        #region filed: newLevel
        public int newLevel;
        #endregion
        #region filed: newExp
        public int newExp;
        #endregion
        #region filed: newElo
        public float newElo;
        #endregion
        #region filed: expChange
        public int expChange;
        #endregion
        #region filed: hardEloReward
        public int hardEloReward;
        #endregion
        #region filed: softEloReward
        public int softEloReward;
        #endregion
    }
}
