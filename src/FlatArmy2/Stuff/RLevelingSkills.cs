/*
 * Loads skill leveling rows and chains their experience into cumulative Start/End ranges; unlike
 * the character table, no entry is inserted at index 0.
 */
using DalriVex.Center;
using System.Collections.Generic;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("LevelingSkill.csv")]
    class RLevelingSkills : BaseReceiver
    {
        public override void Recieve(string data)
        {
            List<ExpRecordInterval> items = LoadData<ExpRecordInterval>(data);

            int start = 0;
            foreach (var item in items)
            {
                // Each row starts where the previous row ended: deltas of 50 and 70 give [0,50]
                // and [50,120].
                item.Start = start;
                start += item.Delta;
                item.End = start;
            }

            StuffHolder.LevelingSkills = items;
        }
    }
}
