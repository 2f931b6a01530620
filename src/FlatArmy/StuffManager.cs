using System.Collections.Generic;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// First-generation stuff holder: the perks it described, and the level table, which is the
    /// character leveling of the current StuffHolder.
    /// </summary>
    public class StuffManager
    {
        public static StuffManager Instance { get; set; } = new StuffManager();

        public List<StuffPerk> Perks { get; set; } = new List<StuffPerk>();

        public List<CharLevelingInfo> BalanceList
        {
            get { return StuffHolder.LevelingCharacter; }
        }
    }
}
