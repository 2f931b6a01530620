/*
 * Battle reward row for one level. Each chest column is a write-only property whose setter stores
 * the value in ChestsLevelCount, keyed by a ChestContainEnum member cast to int. Readers go
 * through the dictionary, so a column whose setter never runs leaves its key absent rather than
 * zero. A later write to the same key overwrites the earlier one.
 */
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
namespace DalriVex.FlatArmy2.Stuff
{
    public class StuffBattleReward : BaseStuffItem
    {
        [DataName("LvL")]
        public int Level { get; set; }

        /// <summary>
        /// Shared target of every setter below; it is initialized inline, so it exists before any
        /// column is written.
        /// </summary>
        public Dictionary<int, int> ChestsLevelCount = new Dictionary<int, int>();

        #region Tokens
        [DataName("common_token")]
        public int CommonToken
        {
            set { ChestsLevelCount[(int)ChestContainEnum.CommonToken] = value; }
        }

        [DataName("uncommon_token")]
        public int UncommonToken
        {
            set { ChestsLevelCount[(int)ChestContainEnum.UncommonToken] = value; }
        }

        [DataName("rare_token")]
        public int RareToken
        {
            set { ChestsLevelCount[(int)ChestContainEnum.RareToken] = value; }
        }
        #endregion

        #region Parts
        [DataName("common_parts")]
        public int CommonParts
        {
            set { ChestsLevelCount[(int)ChestContainEnum.CommonParts] = value; }
        }

        [DataName("uncommon_parts")]
        public int UncommonParts
        {
            set { ChestsLevelCount[(int)ChestContainEnum.UncommonParts] = value; }
        }

        [DataName("rare_parts")]
        public int RareParts
        {
            set { ChestsLevelCount[(int)ChestContainEnum.RareParts] = value; }
        }

        [DataName("AD_rare_parts")]
        public int PremRareParts
        {
            set { ChestsLevelCount[(int)ChestContainEnum.PremRareParts] = value; }
        }

        [DataName("AD_rare_token")]
        public int PremRareToken
        {
            set { ChestsLevelCount[(int)ChestContainEnum.PremRareToken] = value; }
        }

        [DataName("AD_uncommon_parts")]
        public int PremUncommonParts
        {
            set { ChestsLevelCount[(int)ChestContainEnum.PremUncommonParts] = value; }
        }
        #endregion
        #region Gold
        [DataName("gold")]
        public int Gold
        {
            set { ChestsLevelCount[(int)ChestContainEnum.Gold] = value; }
        }

        [DataName("AD_gold")]
        public int PremGold
        {
            set { ChestsLevelCount[(int)ChestContainEnum.PremGold] = value; }
        }
        #endregion

        #region Tags
        /// <summary>
        /// The three per-chest amounts use the literal keys 13, 14 and 15 instead of enum members,
        /// so any ChestContainEnum member equal to one of those would share a slot with them.
        /// </summary>
        [DataName("gold_per_chest")]
        public int GoldPerChest
        {
            set { ChestsLevelCount[14] = value; }
        }

        [DataName("tags_per_chest")]
        public int TagsPerChest
        {
            set { ChestsLevelCount[13] = value; }
        }

        [DataName("AD_tags_per_chest")]
        public int PremTagsPerChest
        {
            set { ChestsLevelCount[15] = value; }
        }
        #endregion
    }
}
