/*
 * Tests TimersManager: methods carrying its Timer attribute run on their delays when Service is
 * called, plain tasks run once after their delay, and a unique key keeps only the task added last.
 * A task that throws is logged and does not stop the others. Service must be called each frame;
 * time only moves through EngineLoop frames or RunFor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    public class TimersManagerTests : GameTest
    {
        class Target
        {
            public int Repeating, Once;

            /// <summary>
            /// Repeats every second.
            /// </summary>
            [TimersManager.Timer(1f)]
            void Tick() { Repeating++; }

            /// <summary>
            /// The second argument makes this a one-shot timer; the test expects it to fire exactly
            /// once, half a second in.
            /// </summary>
            [TimersManager.Timer(0.5f, true)]
            void Later() { Once++; }
        }

        [Fact]
        public void TimerMethodsFireOnTheirDelays()
        {
            var target = new Target();
            var timers = new TimersManager(target);

            // The repeating timer fires on the first Service, but the delayed one does not.
            timers.Service();
            Assert.Equal(1, target.Repeating);
            Assert.Equal(0, target.Once);

            // Per the asserted counts, 110 frames give two more one-second ticks and the single
            // delayed call.
            for (var i = 0; i < 110; i++)
            {
                EngineLoop.RunFrame();
                timers.Service();
            }

            Assert.Equal(3, target.Repeating);
            Assert.Equal(1, target.Once);
        }

        [Fact]
        public void TasksRunOnceAfterTheirDelayAndAUniqueKeyKeepsOnlyTheLastTask()
        {
            var timers = new TimersManager();
            var ran = new List<string>();
            timers.AddTask(0.1f, () => ran.Add("plain"));
            timers.AddUniqueTask("save", 0.1f, () => ran.Add("first"));
            timers.AddUniqueTask("save", 0.1f, () => ran.Add("second"));
            // This task throws; the failure is logged once and the other tasks still run.
            timers.AddTask(0.1f, () => throw new InvalidOperationException("task failed"));

            timers.Service();
            Assert.Empty(ran);

            RunFor(0.2f);
            timers.Service();
            // A second Service runs nothing again, so each task fires only once and "first" never
            // runs because "second" replaced it.
            timers.Service();

            Assert.Equal(new[] { "plain", "second" }, ran);
            Assert.Single(Log, l => l.Contains("task failed"));
        }
    }
}
