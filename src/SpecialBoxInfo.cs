/*
 * Builds the chest odds table from a CSV grid indexed [column, row]. Column 0 names a box key, and
 * the next three columns give the box number, rarity and chance. Each row becomes a
 * StuffSpecialBox, grouped under its key.
 */
using System.Collections.Generic;
using System;
using DalriVex.FlatArmy2;

public class StuffSpecialBox
{
    public int BoxNumber;
    public Rarity BoxRarity;
    public float Chance;

}

public class SpecialBoxInfo : Dictionary<string, List<StuffSpecialBox>>
{
    public void Load(string[,] grid)
    {
        string key = null;
        // GetUpperBound returns the last index, that of CsvReader's spare row, so < reads every line.
        for (var x = 0; x < grid.GetUpperBound(1); x++)
        {
            // A non-empty first cell starts a new list, replacing any earlier list with the same
            // key; rows with a blank first cell append to the most recent key.
            var cellKey = grid[0, x].Trim();
            if (!string.IsNullOrEmpty(cellKey))
            {
                key = cellKey;
                this[key] = new List<StuffSpecialBox>();
            }
            // Row 0 is never added as a box. Rarity falls back to Common, and chance is parsed
            // with the invariant culture, so "0.25" reads the same in every locale.
            if (x > 0)
            {
                var boxes = this[key];
                boxes.Add(new StuffSpecialBox
                {
                    BoxNumber = int.Parse(grid[1, x]),
                    BoxRarity = Helper.StringToEnum<Rarity>(grid[2, x], Rarity.Common),
                    Chance = float.Parse(grid[3, x], System.Globalization.CultureInfo.InvariantCulture),
                });
            }
        }
    }
}
