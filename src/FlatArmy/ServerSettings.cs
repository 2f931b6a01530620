using System.Collections.Generic;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// First-generation server settings. The scrambling key, the warning limit and the start
    /// currencies are those of the current game; the item multipliers only the first generation had.
    /// </summary>
    public static class ServerSettings
    {
        public static byte secretKey
        {
            get { return DalriVex.FlatArmy2.ServerSettings.secretKey; }
        }

        public static int MaxWarning
        {
            get { return StuffHolder.Stats.MaxWarning; }
        }

        public static int startGold
        {
            get { return StuffHolder.Stats.GetInt("Character", "Start gold"); }
        }

        public static int startTags
        {
            get { return StuffHolder.Stats.GetInt("Character", "Start tags"); }
        }

        public static Dictionary<Rarity, float> RarityMultiplier = new Dictionary<Rarity, float>();

        public static float UpgradeMultiplier;
    }
}
