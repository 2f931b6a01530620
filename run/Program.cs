// The start: does what Unity's player and first scene would do. It sets the data folder, creates
// Main, runs frames at the fixed step in real time and hands each line of standard input to
// Main.Send as `event [arg ...]` (a number is passed as an int). Host lines: `wait <seconds>`
// holds the following lines back that long, `pause`/`resume` send OnApplicationPause, `quit` ends.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DalriVex.FlatArmy2;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DalriVex.Run
{
    internal static class Program
    {
        static int Main(string[] args)
        {
            // Invariant culture for new threads and for this one, so parsing "wait 1.5" or "42"
            // and the console text don't depend on the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The first argument wins over GAME_DATA_PATH; with neither, "run-data" under the
            // working directory is used, made absolute.
            var folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            Application.persistentDataPath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "run-data" : folder);

            var lines = new BlockingCollection<string>();
            // ReadLine blocks, so it runs off the frame loop; being a background thread, it never
            // keeps the process alive after Main returns.
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                // At end of input, frames keep running until a quit line.
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            new GameObject("Main").AddComponent<DalriVex.FlatArmy2.Main>();

            var clock = Stopwatch.StartNew();
            var frameTime = TimeSpan.Zero;
            var holdUntil = TimeSpan.Zero;
            while (true)
            {
                string line;
                // Every line already read is handled before the frame runs, unless a wait stops
                // the rest: after "wait 2", later lines stay queued for two real seconds while
                // frames go on.
                while (clock.Elapsed >= holdUntil && lines.TryTake(out line))
                {
                    var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0)
                        continue;
                    if (parts[0] == "quit")
                        return 0;
                    if (parts[0] == "wait")
                        holdUntil = clock.Elapsed + TimeSpan.FromSeconds(double.Parse(parts[1], CultureInfo.InvariantCulture));
                    else
                        Handle(parts);
                }
                EngineLoop.RunFrame();
                // frameTime is the ideal schedule. With a FixedStep of 0.02, after 50 frames it is
                // 1s; at 0.98s elapsed the loop sleeps 20ms, and when it is behind it runs frames
                // back to back without sleeping.
                frameTime += TimeSpan.FromSeconds(EngineLoop.FixedStep);
                var ahead = frameTime - clock.Elapsed;
                if (ahead > TimeSpan.Zero)
                    Thread.Sleep(ahead);
            }
        }

        static void Handle(string[] parts)
        {
            Console.WriteLine("> " + string.Join(" ", parts));
            try
            {
                if (parts[0] == "pause" || parts[0] == "resume")
                {
                    EngineLoop.SendApplicationPause(parts[0] == "pause");
                    return;
                }
                // Each argument that parses as an int is passed as one: "buy 12 gold 1.5" sends 12
                // and the strings "gold" and "1.5".
                var args = parts.Skip(1).Select(a =>
                {
                    int number;
                    return int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? (object)number : a;
                }).ToArray();
                DalriVex.FlatArmy2.Main.Send(parts[0], null, args);
            }
            catch (Exception e)
            {
                // A failing command is logged and the loop goes on.
                Debug.LogException(e);
            }
        }
    }
}
