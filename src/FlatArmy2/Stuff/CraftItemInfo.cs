/*
 * Defines one crafting table row and the shared CSV loading base that every receiver here extends.
 * CraftItemInfo holds per-rarity cost, part count and experience values, keyed by DataName column
 * names, and returns cost or parts for a given rarity. BaseReceiver splits CSV text into a grid
 * whose first index is the column, reads row 0 as lowercased header keys, and drops rows whose
 * cells are all blank. It then turns each remaining row into a key/value dictionary, and LoadData
 * feeds each dictionary to ReadDictionary on a fresh typed item.
 */
using DalriVex.Center;
using DalriVex.Center.Storage;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Stuff;
using System.Collections.Generic;
using System.Linq;
public class CraftItemInfo : BaseStuffItem
{
	public CraftItemInfo() : base()
	{
	}

	[DataName("player level")]
    public int PlayerLevel { get; set; }

	[DataName("cost_common")]
    public int CostCommon { get; set; }

	[DataName("cost_uncommon")]
    public int CostUncommon { get; set; }

	[DataName("cost_rare")]
    public int CostRare { get; set; }

	[DataName("parts_common")]
    public int PartsCommon { get; set; }

	[DataName("parts_uncommon")]
    public int PartsUncommon { get; set; }

	[DataName("parts_rare")]
    public int PartsRare { get; set; }

	[DataName("exp_common")]
    public float ExpCommon { get; set; }

	[DataName("exp_uncommon")]
    public float ExpUncommon { get; set; }

	[DataName("exp_rare")]
    public float ExpRare { get; set; }

    /// <summary>
    /// Any rarity other than Common or Uncommon falls through to CostRare.
    /// </summary>
    public int CostFromRarity(Rarity rarity)
    {
        if (rarity == Rarity.Common)
            return CostCommon;
        if (rarity == Rarity.Uncommon)
            return CostUncommon;

        return CostRare;
    }

    /// <summary>
    /// Uses the same fallback as CostFromRarity, so an unmatched rarity returns PartsRare.
    /// </summary>
    public int PartsCountFromRarity(Rarity rarity)
    {
        if (rarity == Rarity.Common)
            return PartsCommon;
        if (rarity == Rarity.Uncommon)
            return PartsUncommon;

        return PartsRare;
    }
}
namespace DalriVex.FlatArmy2.Stuff
{
    abstract class BaseReceiver : IDataReciever
	{
        public abstract void Recieve(string data);

        /// <summary>
        /// T needs a parameterless constructor because each data row gets a new instance. The
        /// returned list keeps the CSV row order, with blank rows left out.
        /// </summary>
        protected static List<T> LoadData<T>(string text) where T : BaseStuffItem, new()
        {
            string[,] grid = CsvReader.SplitCsvGrid(text);
            List<T> items = new List<T>();

            var dictList = ReadToDict(grid);

            foreach (var dict in dictList)
            {
                T item = new T();
                item.ReadDictionary(dict);
                items.Add(item);
            }

            return items;
        }

        protected static List<Dictionary<string, string>> ReadToDict(string[,] grid)
        {
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

            ReadToList(grid, (keys, row) =>
            {
                // A row whose cells are all empty yields no dictionary, so it produces no item.
                if(row.All(string.IsNullOrEmpty))
                    return;

                Dictionary<string, string> dict = new Dictionary<string, string>();
                for (int i = 0; i < keys.Count; i++)
                {
                    // Keys are lowercased. A repeated header overwrites the earlier column's
                    // value, because the indexer assigns rather than adds.
                    string key = keys[i].ToLower();
                    string value = row[i];

                    dict[key] = value;
                }

                result.Add(dict);
            });

            return result;
        }

        /// <summary>
        /// The grid is indexed [column, row]: row 0 holds the headers and rows from 1 on hold data.
        /// A null header cell becomes an empty key, which keeps keys and row cells aligned by
        /// index.
        /// </summary>
        protected static void ReadToList(string[,] grid, System.Action<List<string>, List<string>> rowAction)
        {
            List<string> keys = new List<string>();

            for (int i = 0; i < grid.GetLength(0); i++)
            {
                string key = grid[i, 0];
                if (key != null)
                    keys.Add(key);
                else
                    keys.Add(string.Empty);
            }

            for (int y = 1; y < grid.GetLength(1); y++)
            {
                // Null cells become empty strings, so the callback never receives a null value.
                var row = Enumerable.Range(0, grid.GetLength(0)).Select(o => (!string.IsNullOrEmpty(grid[o, y])) ? grid[o, y] : string.Empty).ToList();

                rowAction(keys, row);
            }
        }
	}
}
