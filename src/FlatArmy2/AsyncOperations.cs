using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Runs work off the main thread; its callback runs on the main thread in the next Update
    /// after the work is done.
    /// </summary>
    public static class AsyncOperations
    {
        private static readonly object sync = new object();
        private static List<Action> done = new List<Action>();
        private static int generation;
        private static int running;

        public static void Invoke<T>(Func<T> work, Action<T> callback)
        {
            int started;
            lock (sync)
            {
                started = generation;
                running++;
            }
            Task.Run(() =>
            {
                Action finish;
                try
                {
                    var result = work();
                    finish = () => callback(result);
                }
                catch (Exception e)
                {
                    finish = () => Debug.LogException(e);
                }
                lock (sync)
                {
                    running--;
                    // Work started before Stop is dropped.
                    if (started == generation)
                        done.Add(finish);
                }
            });
        }

        /// <summary>
        /// True while work handed to Invoke is still running.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                lock (sync)
                {
                    return running > 0;
                }
            }
        }

        public static void Update()
        {
            List<Action> ready;
            lock (sync)
            {
                if (done.Count == 0)
                    return;
                ready = done;
                done = new List<Action>();
            }
            foreach (var action in ready)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Drops the callbacks of all work started so far.
        /// </summary>
        public static void Stop()
        {
            lock (sync)
            {
                generation++;
                done.Clear();
            }
        }
    }
}
