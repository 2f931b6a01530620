/*
 * Reads bot settings from a sheet with one name/value pair per row into a float dictionary. It
 * then derives the bot difficulty range from two of those entries.
 */
using DalriVex.Center;
using UnityEngine;

namespace DalriVex.FlatArmy2.Stuff
{
    public class BotConfigInfo : System.Collections.Generic.Dictionary<string, float>
    {
        /// <summary>
        /// A missing key logs an error and reads as 0 instead of throwing. The setter adds a new
        /// key or overwrites an existing one.
        /// </summary>
        public new float this[string key]
        {
            get
            {
                if (ContainsKey(key))
                    return base[key];

                Debug.LogError("BotConfigInfo doesn't contain key: " + key);
                return 0f;
            }

            set
            {
                base[key] = value;
            }
        }

        public Interval BotDifficulty { get; set; }
    }

    [RecieveFrom("Bots.csv")]
    class RBotConfig : BaseReceiver
    {
        public RBotConfig()
        {
        }

        public override void Recieve(string data)
        {
            BotConfigInfo info = new BotConfigInfo();

            string[,] grid = CsvReader.SplitCsvGrid(data);
            for (int i = 0; i < grid.GetLength(1); i++)
            {
                // Column 0 holds the setting name and column 1 its value. Rows missing either are
                // skipped, and float.Parse throws on non-numeric text.
                if (grid[0, i] != null && grid[1, i] != null)
                    info[grid[0, i]] = float.Parse(grid[1, i]);
            }

            // If either difficulty key is absent, the indexer logs an error and that bound becomes
            // 0.
            info.BotDifficulty = new Interval(info["DifficultyMinimum"], info["DifficultyMaximum"]);

            StuffHolder.BotConfig = info;
        }
    }
}
