// Stand-in for the game's backend server: runs BackendServer standalone until the process is killed.
using System;
using System.IO;
using System.Threading;

namespace DalriVex.Backend
{
    internal static class Program
    {
        // Arguments: [port] [data folder]. The port falls back to GAME_BACKEND_PORT, then 5080; the data
        // folder to the repo's data/ (the folder holding Game.sln, above the current or the program's folder).
        static void Main(string[] args)
        {
            var portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_BACKEND_PORT");
            var port = string.IsNullOrEmpty(portText) ? 5080 : int.Parse(portText);
            var dataFolder = args.Length > 1 ? Path.GetFullPath(args[1]) : FindDataFolder();
            var server = BackendServer.Start(port, dataFolder);
            Console.WriteLine("Backend listening on " + server.Url + " serving " + dataFolder);
            Thread.Sleep(Timeout.Infinite);
        }

        static string FindDataFolder()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                    {
                        return Path.Combine(dir.FullName, "data");
                    }
                }
            }
            return Path.GetFullPath("data");
        }
    }
}
