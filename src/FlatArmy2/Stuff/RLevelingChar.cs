/*
 * Builds the character leveling table with cumulative experience bounds and sets the maximum
 * character level to 200.
 */
using DalriVex.Center;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("LevelingChar.csv")]
    class RLevelingChar : BaseReceiver
    {
        public override void Recieve(string data)
        {
            List<CharLevelingInfo> items = LoadData<CharLevelingInfo>(data);
            // The entry inserted at index 0 makes Level equal to the list index, so the first CSV
            // row becomes level 1.
            items.Insert(0, new CharLevelingInfo());

            int start = 0;
            for (int i = 0; i < items.Count; i++)
            {
                CharLevelingInfo item = items[i];

                item.Level = i;
                // Example: with a first delta of 0 and CSV deltas of 100 and 150, the ranges are
                // [0,0], [0,100] and [100,250].
                item.Start = start;
                start += item.Delta;
                item.End = start;
            }

            StuffHolder.LevelingCharacter = items;

            StuffHolder.Stats.MaxLevelCharacter = 200;
        }
    }
}
