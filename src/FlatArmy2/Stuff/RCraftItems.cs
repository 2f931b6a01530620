/*
 * Loads craft rows and builds the weapon upgrade table: for each rarity, one cumulative experience
 * interval per craft row, in CSV order.
 */
using DalriVex.Center;
using System.Collections.Generic;
using System.Linq;
namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Craft.csv")]
    class RCraftItems : BaseReceiver
    {
        public override void Recieve(string data)
        {
            StuffHolder.CraftItemInfoList = LoadData<CraftItemInfo>(data);

            StuffHolder.UpgradeWeaponInfo = new Dictionary<Rarity, List<ExpInterval>>();
            // Each Rarity value gets an empty list first, so lookups by rarity succeed even when
            // the sheet has no rows.
            Helper.GetEnumValues<Rarity>().ToList().ForEach(o => StuffHolder.UpgradeWeaponInfo.Add(o, new List<ExpInterval>()));


            var runningTotal = new Dictionary<Rarity, int>();
            Helper.GetEnumValues<Rarity>().ToList().ForEach(o => runningTotal.Add(o, 0));


            foreach (var info in StuffHolder.CraftItemInfoList)
            {
                foreach (var rarity in Helper.GetEnumValues<Rarity>())
                {
                    var expInterval = new ExpInterval();

                    // The int cast truncates fractional experience toward zero. A rarity other
                    // than these three gets no Delta assigned here.
                    if (rarity == Rarity.Common)
                        expInterval.Delta = (int)info.ExpCommon;
                    if (rarity == Rarity.Uncommon)
                        expInterval.Delta = (int)info.ExpUncommon;
                    if (rarity == Rarity.Rare)
                        expInterval.Delta = (int)info.ExpRare;



                    // Example: Common deltas of 10 and then 25 give the intervals [0,10] and
                    // [10,35].
                    expInterval.Start = runningTotal[rarity];

                    runningTotal[rarity] += expInterval.Delta;

                    expInterval.End = runningTotal[rarity];

                    StuffHolder.UpgradeWeaponInfo[rarity].Add(expInterval);
                }

            }

        }
    }
}
