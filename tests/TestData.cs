/*
 * Finds the repository root by walking up from the test assembly's folder to the first directory
 * holding Game.sln, and builds the tests/data path from it.
 */
using System;
using System.IO;

namespace DalriVex.Tests
{
    static class TestData
    {
        /// <summary>The repository root, found from the test assembly's folder.</summary>
        public static string Root
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>tests/data.</summary>
        public static string Folder
        {
            get { return Path.Combine(Root, "tests", "data"); }
        }
    }
}
