/*
 * Loads maps, puts two built-in entries in front, calls Load on every map, and stores the list in
 * StuffHolder.Maps.
 */
using DalriVex.Center;
using System.Collections.Generic;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Maps.csv")]
    class RMaps : BaseReceiver
    {
        public override void Recieve(string data)
        {
            List<Map> items = LoadData<Map>(data);

            // The built-in entries use negative ids. "random" is enabled and eligible for solo and
            // team play, while "tutorial_level" is disabled and eligible for neither.
            items.Insert(0, new Map() 
            {
                Key = "random",
                Id = -2,
                Enabled = true, 
                SoloEligible = true, 
                TeamEligible = true 
            });

            items.Insert(1, new Map()
            {
                Key = "tutorial_level",
                Id = -1,
                Enabled = false, 
                SoloEligible = false, 
                TeamEligible = false 
            });

            // Load runs after the inserts, so the two built-in maps are loaded as well.
            items.ForEach(o => o.Load());

            StuffHolder.Maps = items;
        }
    }
}
