/*
 * Passes the raw box gacha grid to StuffHolder.SpecialBox.Load, which does its own parsing.
 */
using DalriVex.Center;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("BoxGacha.csv")]
    class RBoxGacha : BaseReceiver
    {
        public override void Recieve(string data)
        {
            string[,] grid = CsvReader.SplitCsvGrid(data);

            StuffHolder.SpecialBox.Load(grid);
        }
    }
}
