using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using DalriVex.Backend;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalriVex.Tests
{
    /// <summary>
    /// Each test starts a fresh engine with its own persistentDataPath and sees the log.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        protected readonly string DataPath;

        protected GameTest()
        {
            // Every test runs under the invariant culture; the others stay loadable (CurrencyFormatter).
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            EngineLoop.Reset();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = DataPath;
            Application.logMessageReceived += (text, stack, type) => Log.Add(type + ": " + text);
        }

        protected BackendServer Backend;

        protected static void RunFor(float seconds)
        {
            EngineLoop.RunFrames((int)Math.Ceiling(seconds / EngineLoop.FixedStep));
        }

        /// <summary>
        /// Runs frames until the condition holds (false after the wall-clock limit): web requests
        /// finish on other threads.
        /// </summary>
        protected static bool RunUntil(Func<bool> condition, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    return false;
                EngineLoop.RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Starts the backend stand-in on a free loopback port, serving data/, and points the game at it.
        /// </summary>
        protected BackendServer StartBackend()
        {
            Backend = BackendServer.Start(0, Path.Combine(TestData.Root, "data"));
            Environment.SetEnvironmentVariable("GAME_BACKEND_URL", Backend.Url);
            return Backend;
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_BACKEND_URL", null);
            if (Backend != null)
                Backend.Stop();
            EngineLoop.Reset();
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
