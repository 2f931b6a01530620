using System.Collections.Generic;
using System.Text;

namespace DalriVex.FlatArmy2.Stuff
{
    /// <summary>
    /// Comma-separated text to a grid indexed [column, row]. A field in double quotes may hold
    /// commas and line breaks, and "" inside it stands for one quote. Blank lines are dropped.
    /// </summary>
    public static class CsvReader
    {
        /// <summary>
        /// The grid has one spare column and one spare row past the widest line and the last line
        /// (readers loop to GetUpperBound). An empty field reads "", a cell past the end of its
        /// line null.
        /// </summary>
        public static string[,] SplitCsvGrid(string csvText)
        {
            var lines = new List<List<string>>();
            var line = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int width = 0;

            for (int i = 0; i <= csvText.Length; i++)
            {
                char c = i < csvText.Length ? csvText[i] : '\n';
                if (quoted && i < csvText.Length)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < csvText.Length && csvText[i + 1] == '"')
                        field.Append(csvText[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    line.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < csvText.Length && csvText[i + 1] == '\n')
                        i++;
                    if (line.Count > 0 || field.Length > 0)
                    {
                        line.Add(field.ToString());
                        lines.Add(line);
                        width = System.Math.Max(width, line.Count);
                    }
                    line = new List<string>();
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }

            var grid = new string[width + 1, lines.Count + 1];
            for (int y = 0; y < lines.Count; y++)
            {
                for (int x = 0; x < lines[y].Count; x++)
                    grid[x, y] = lines[y][x];
            }
            return grid;
        }
    }
}
