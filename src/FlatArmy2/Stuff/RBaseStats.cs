/*
 * Splits the base stats CSV into a grid and hands the whole grid to StuffHolder.Stats.Load,
 * without mapping rows to items.
 */
using DalriVex.Center;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Base_stats.csv")]
    class RBaseStats : BaseReceiver
    {
        public override void Recieve(string data)
        {
            string[,] grid = CsvReader.SplitCsvGrid(data);

            StuffHolder.Stats.Load(grid);
        }
    }
}
