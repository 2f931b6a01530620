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

            // Every Rarity gets an empty list first, so lookups by rarity never miss a key.
            StuffHolder.UpgradeWeaponInfo = new Dictionary<Rarity, List<ExpInterval>>();
            Helper.GetEnumValues<Rarity>().ToList().ForEach(o => StuffHolder.UpgradeWeaponInfo.Add(o, new List<ExpInterval>()));


            var interval = new Dictionary<Rarity, int>();
            Helper.GetEnumValues<Rarity>().ToList().ForEach(o => interval.Add(o, 0));


            // Each craft row appends one interval per rarity, chaining a running total per rarity.
            // For example, exp_common 100 then 150 gives [0,100] then [100,250].
            foreach (var info in StuffHolder.CraftItemInfoList)
            {
                foreach (var s in Helper.GetEnumValues<Rarity>())
                {
                    var res = new ExpInterval();

                    // Exp values are truncated to int. Rarities other than these three keep the
                    // default Delta.
                    if (s == Rarity.Common)
                        res.Delta = (int)info.ExpCommon;
                    if (s == Rarity.Uncommon)
                        res.Delta = (int)info.ExpUncommon;
                    if (s == Rarity.Rare)
                        res.Delta = (int)info.ExpRare;



                    res.Start = interval[s];

                    interval[s] += res.Delta;

                    res.End = interval[s];

                    StuffHolder.UpgradeWeaponInfo[s].Add(res);
                }

            }

        }
    }
}
