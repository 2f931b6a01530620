using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using DalriVex.Backend;
using DalriVex.Center;
using DalriVex.FlatArmy2;
using ExitGames.Client.Photon.LoadBalancing;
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
            // Nothing of an earlier test's game: its rooms on the Photon stand-in's in-process
            // server, the callbacks of its background work.
            typeof(LoadBalancingClient).Assembly.GetType("ExitGames.Client.Photon.LoadBalancing.LocalServer")
                .GetMethod("Reset", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            AsyncOperations.Stop();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = DataPath;
            Application.logMessageReceived += (text, stack, type) => Log.Add(type + ": " + text);
        }

        protected internal BackendServer Backend;

        protected static void RunFor(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds / EngineLoop.FixedStep); i > 0; i--)
                RunFrame();
        }

        /// <summary>
        /// Runs one frame once the game's background work (AsyncOperations: the bots' path search)
        /// and its web requests (WWW, SGWebRequest's backend calls) are back, as they are within a
        /// frame or two of the game on a local server. A test's frames are far shorter, and the
        /// thread pool that runs the work also runs the test, so a fixed wait would not do.
        /// </summary>
        protected static void RunFrame()
        {
            Assert.True(SpinWait.SpinUntil(() => !AsyncOperations.IsRunning && !WWW.IsRunning && !SGWebRequest.IsRunning, TimeSpan.FromSeconds(10)), "background work still running");
            EngineLoop.RunFrame();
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
                RunFrame();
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
