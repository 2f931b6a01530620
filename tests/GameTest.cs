using System;
using System.Collections.Generic;
using System.IO;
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
            EngineLoop.Reset();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = DataPath;
            Application.logMessageReceived += (text, stack, type) => Log.Add(type + ": " + text);
        }

        protected static void RunFor(float seconds)
        {
            EngineLoop.RunFrames((int)Math.Ceiling(seconds / EngineLoop.FixedStep));
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }
}
