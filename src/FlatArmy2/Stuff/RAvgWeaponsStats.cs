/*
 * Loads average weapon stat rows and stores them sorted by ascending Level; the stable sort keeps
 * rows with equal levels in CSV order.
 */
using DalriVex.Center;
using System.Linq;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("AvgWeaponStats.csv")]
    class RAvgWeaponsStats : BaseReceiver
    {
        public override void Recieve(string data)
        {
            StuffHolder.AvgWeaponsStats = LoadData<AvgWeaponStatInfo>(data).OrderBy(o => o.Level).ToList();
        }
    }
}
