using System;
using System.IO;

namespace DalriVex.Tests
{
    static class TestData
    {
        /// <summary>tests/data, found from the test assembly's folder.</summary>
        public static string Folder
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "tests", "data")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "tests", "data");
            }
        }
    }
}
