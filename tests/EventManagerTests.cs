/*
 * Tests EventManager through its public calls. Listeners registered under a name receive the
 * arguments passed to Invoke after the sender. Duplicate registrations and names with no listeners
 * are tolerated. A throwing listener does not stop the others, and RemoveEvent unhooks a listener
 * under every name.
 */
using System;
using System.Collections.Generic;
using DalriVex.FSM;
using Xunit;

namespace DalriVex.Tests
{
    public class EventManagerTests : GameTest
    {
        [Fact]
        public void InvokeCallsEachListenerOnceWithTheEventsArguments()
        {
            var manager = new EventManager();
            var seen = new List<object[]>();
            DZEvent listener = e => seen.Add(e.Args);
            manager.AddEvent("hit", listener);
            // The same delegate is added twice under one name, yet only one call is expected
            // below, so the manager does not keep duplicates.
            manager.AddEvent("hit", listener);

            manager.Invoke("hit", this, 5, "head");
            // No listener is registered for this name, so this call must add nothing to seen.
            manager.Invoke("miss", this, 1);

            Assert.Single(seen);
            Assert.Equal(new object[] { 5, "head" }, seen[0]);
        }

        [Fact]
        public void AThrowingListenerIsLoggedAndTheOthersStillRun()
        {
            var manager = new EventManager();
            var calls = 0;
            manager.AddEvent("e", e => throw new InvalidOperationException("boom"));
            manager.AddEvent("e", e => calls++);

            manager.Invoke("e");

            Assert.Equal(1, calls);
            Assert.Contains(Log, l => l.StartsWith("Exception") && l.Contains("boom"));
        }

        [Fact]
        public void RemoveEventDropsTheListenerFromEveryEvent()
        {
            var manager = new EventManager();
            var calls = 0;
            DZEvent listener = e => calls++;
            manager.AddEvent("a", listener);
            manager.AddEvent("b", listener);

            manager.RemoveEvent(listener);
            manager.Invoke("a");
            manager.Invoke("b");

            Assert.Equal(0, calls);
            // With both names emptied, the text form reports no keys, so a name whose list becomes
            // empty is dropped as a key.
            Assert.Equal("[EventManager] Keys=0", manager.ToString());
        }
    }
}
