/*
 * Merges localization sheets into the shared StuffHolder.LocalizationData tree, nested as column
 * header, then row key, then cell text. The main, item-name and tutorial receivers all run this
 * same Recieve through inheritance. Each sheet therefore adds to the same tree instead of
 * replacing it.
 */
using DalriVex.Center;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("ItemNames.csv")]
    class RLocalizationItemNames : RLocalizationMain
    {
    }

    [RecieveFrom("Localization.csv")]
    class RLocalizationMain : BaseReceiver
    {
        public override void Recieve(string data)
        {
            SimpleTree tree = StuffHolder.LocalizationData;

            string[,] grid = CsvReader.SplitCsvGrid(data);

            ReadToList(grid, (keys, row) =>
            {
                // Column 0 holds the row key, so the scan starts at column 1. Cells with an empty
                // row key or an empty column header are skipped.
                for (int i = 1; i < keys.Count; i++)
                {
                    string key = keys[i];
                    string value = row[i];
                    string keyLoc = row[0];

                    if (string.IsNullOrEmpty(keyLoc) || string.IsNullOrEmpty(key))
                        continue;

                    if (!tree.ContainsKey(key))
                        tree[key] = new SimpleTree();

                    if (!tree[key].ContainsKey(keyLoc))
                        tree[key][keyLoc] = new SimpleTree();

                    // If the same column and row key already holds text, possibly from another
                    // sheet, a warning is logged and the later value wins.
                    if (!string.IsNullOrEmpty(tree[key][keyLoc].Value))
                        Debug.LogWarningFormat("Localization duplicate: {0}:{1}:{2}", key, keyLoc, value);

                    tree[key][keyLoc].Value = value;
                }
            });
        }
    }

    [RecieveFrom("LocalizationTutorial.csv")]
    class RLocalizationTutorial : RLocalizationMain
    {
    }
}
