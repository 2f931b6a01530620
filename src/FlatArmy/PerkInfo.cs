/*
 * Stores a perk as a stuff id and level, which are the serialized fields. It derives a flag-style
 * perk type and scaled powers from the StuffPerk record fetched from StuffManager on first use.
 * The two static methods turn a list of perks into "id:level;id:level" text and read that text
 * back into a map keyed by perk type.
 */
namespace DalriVex.FlatArmy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class PerkInfo
    {
        public int stuffId;
        public int level;

        /// <summary>
        /// Lookup cache only, so after deserialization it is null and is refetched on first access.
        /// </summary>
        [NonSerialized]
        private StuffPerk perk;

        public PerkTypeEnum PerkType => GetPerkTypeById(stuffId);

        /// <summary>
        /// Example: Value1 of 5 at level 3 gives 5 * 3 * 0.01 = 0.15.
        /// </summary>
        public float Power1 => Perk.Value1 * level * 0.01f;

        public float Power2 => Perk.Value2 * level * 0.01f;

        public StuffPerk Perk
        {
            get
            {
                if (perk == null)
                {
                    // First throws if no perk has this id.
                    perk = StuffManager.Instance.Perks.First(o => o.Id == stuffId);
                }

                return perk;
            }
        }

        public PerkInfo(int stuffId, int level)
        {
            this.level = level;
            this.stuffId = stuffId;
        }

        public static PerkTypeEnum GetPerkTypeById(int id)
        {
            // Each id selects one bit, so id 3 yields the value 8.
            return (PerkTypeEnum)(1L << id);
        }

        public static string SerializePerksPhoton(List<PerkInfo> infos)
        {
            // Reading Perk here makes every entry fetch its perk record.
            var parts = infos.Select(o => string.Format("{0}:{1}", o.Perk.Id, o.level)).ToArray();
            return string.Join(";", parts);
        }

        public static Dictionary<PerkTypeEnum, PerkInfo> DeSerializePerksPhoton(string data)
        {
            var result = new Dictionary<PerkTypeEnum, PerkInfo>();

            if (data == null)
            {
                return result;
            }

            var parts = data.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                foreach (var part in parts)
                {
                    var subParts = part.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                    var id = int.Parse(subParts[0]);
                    var level = int.Parse(subParts[1]);

                    var info = new PerkInfo(id, level);
                    // A repeated perk type keeps the last entry.
                    result[info.PerkType] = info;
                }
            }
            catch (Exception e)
            {
                // A part that fails to parse stops the loop, but entries parsed before it stay in
                // the result.
                Debug.LogException(e);
            }

            return result;
        }
    }
}
