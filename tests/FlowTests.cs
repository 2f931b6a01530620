/*
 * Checks the state machine's transition rules with three tracing states, and ZData's typed reads
 * and change events. Then it boots the real Main component against the test backend and follows
 * its state names through a first run, a failed load with a retry, each combat mode, and a long
 * pause. The state names are taken from the log lines that mark each transition, so whole
 * sequences can be compared rather than one current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalriVex.FlatArmy2;
using DalriVex.FSM;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    public class FlowTests : HangarUiTest
    {
        #region StateMachine and ZData rules

        /// <summary>
        /// This list is static and shared by every TraceState, so NewMachine clears it before each
        /// machine is built; entries stay in call order.
        /// </summary>
        static readonly List<string> trace = new List<string>();

        /// <summary>
        /// Records every Enter and Exit, with the neighbouring state's name, before deferring to
        /// State, so the order of transitions can be compared as a list of strings.
        /// </summary>
        abstract class TraceState : State
        {
            public override string Enter(string prevState, params object[] args)
            {
                trace.Add("enter " + Name + " from " + prevState);
                return base.Enter(prevState, args);
            }

            public override string Exit(string nextState, params object[] args)
            {
                trace.Add("exit " + Name + " to " + nextState);
                return base.Exit(nextState, args);
            }
        }

        // Changes the state inside its own Enter, as the bot's IdleState does.
        [State("A")]
        class StateA : TraceState
        {
            public override string Enter(string prevState, params object[] args)
            {
                base.Enter(prevState, args);
                // Changes state while A is still inside Enter. The trace expected below shows A's
                // exit to B and B's entry from A, so a nested change is carried out rather than
                // lost.
                Parent.ChangeState("B", "from A");
                // Null requests no further state, because the nested change has already moved the
                // machine.
                return null;
            }
        }

        // Follows a name returned by Enter; its Event answers "" (stay) or a name.
        [State("B")]
        class StateB : TraceState
        {
            public override string Enter(string prevState, params object[] args)
            {
                base.Enter(prevState, args);
                // Only the argument "go on" makes Enter return "C", which the machine then follows
                // as the next state; any other entry stays in B.
                return args.Length > 0 && (string)args[0] == "go on" ? "C" : null;
            }

            public override string Event(string name, params object[] args)
            {
                // Returns an empty string to stay in B, "C" for "next", and null for any other
                // name, which EventResultEmptyStaysNameChanges shows also leaves the state
                // unchanged.
                return name == "stay" ? string.Empty : name == "next" ? "C" : null;
            }
        }

        [State("C")]
        class StateC : TraceState
        {
        }

        static StateMachine NewMachine()
        {
            trace.Clear();
            var machine = new StateMachine();
            machine.Add(new StateA());
            machine.Add(new StateB());
            machine.Add(new StateC());
            return machine;
        }

        [Fact]
        public void ChangeStateInsideEnterAndReturnedNamesAreFollowed()
        {
            var machine = NewMachine();
            machine.ChangeState("A");
            Assert.Equal("B", machine.StateName);
            // The first previous name is empty because the machine had no state yet. A's Exit and
            // B's Enter are logged even though the change began inside A's Enter.
            Assert.Equal(new[] { "enter A from ", "exit A to B", "enter B from A" }, trace);

            trace.Clear();
            machine.ChangeState("B", "go on");
            Assert.Equal("C", machine.StateName);
            // Changing to the current state still exits and re-enters B. The "C" that Enter
            // returns then causes a second full exit and entry.
            Assert.Equal(new[] { "exit B to B", "enter B from B", "exit B to C", "enter C from B" }, trace);
            // A name that was never added is rejected with ArgumentException rather than ignored.
            Assert.Throws<ArgumentException>(() => machine.ChangeState("Missing"));
        }

        [Fact]
        public void EventResultEmptyStaysNameChanges()
        {
            var machine = NewMachine();
            machine.ChangeState("B");
            machine.Event("stay");
            machine.Event("unknown");
            Assert.Equal("B", machine.StateName);
            machine.Event("next");
            Assert.Equal("C", machine.StateName);
        }

        [Fact]
        public void ZDataTypedReadsConvertStoredValuesAndDefaultMissingKeys()
        {
            var data = new ZData();
            data.Set("panel", (int)PanelEnum.Shop);
            // The enum was stored as its int value, and Get<PanelEnum> converts it back.
            Assert.Equal(PanelEnum.Shop, data.Get<PanelEnum>("panel"));
            data.Set("mode", CombatModeEnum.Friends);
            Assert.Equal((int)CombatModeEnum.Friends, data.GetInt("mode"));
            // A missing key yields the supplied default, or the type's default when none is given,
            // as the float read of an absent key shows.
            Assert.Equal(CombatModeEnum.Offline, data.Get("absent", CombatModeEnum.Offline));
            Assert.True(data.Get("storage_loaded_locally", true));
            Assert.Equal(0f, data.Get<float>("absent"));
            // An int stored under a key is read back as a float by GetFloat.
            data.Set("progress", 1);
            Assert.Equal(1f, data.GetFloat("progress"));
        }

        [Fact]
        public void ZDataSetRaisesChangeWithKeyValueAndBefore()
        {
            var data = new ZData();
            var seen = new List<object[]>();
            data.AddChangeFieldEvent("count", e => seen.Add(e.Args));
            data.Inc("count");
            data.Inc("count");
            data.Dec("count");
            data.Set("other", 5);
            // Each change passes the key, the new value and the previous value. The first Inc sees
            // null, Dec reports 1 with 2 before it, and the change to "other" reaches no listener
            // of "count".
            Assert.Equal(new[] { new object[] { "count", 1, null }, new object[] { "count", 2, 1 }, new object[] { "count", 1, 2 } }, seen);
        }

        #endregion

        #region Main as the host creates it

        List<string> Transitions
        {
            // Keeps the log lines that mark a transition and takes the third space-separated word
            // of each, where those lines carry the state name.
            get { return Log.Where(l => l.Contains("---------")).Select(l => l.Split(' ')[2]).ToList(); }
        }

        [Fact]
        public void FirstRunBootsToTheTutorial()
        {
            StartBackend();
            new GameObject("Main").AddComponent<DalriVex.FlatArmy2.Main>();
            Assert.True(RunUntil(() => StateName == "TutorialCombatState", 30));
            // A first run goes straight from the data load to the tutorial combat, with no
            // registration or hangar in between.
            Assert.Equal(new[] { "InitState", "LoadDataState", "TutorialCombatState" }, Transitions);
            // Passing true as the default means the assertion only holds if the key was actually
            // stored as false.
            Assert.False(DalriVex.FlatArmy2.Main.Instance.Data.GetBool("storage_loaded_locally", true));

            // A scene loaded again brings its own Main: the copy stays inert.
            var logged = Log.Count;
            new GameObject("Main").AddComponent<DalriVex.FlatArmy2.Main>();
            RunFor(0.1f);
            // Only lines logged after the second Main was added are checked, using the count taken
            // before it.
            Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("Exception"));
        }

        [Fact]
        public void LoadFailureIsShownAndRetried()
        {
            // Nothing listens there and no copy is cached: the configuration cannot load.
            Environment.SetEnvironmentVariable("GAME_BACKEND_URL", "http://127.0.0.1:1");
            new GameObject("Main").AddComponent<DalriVex.FlatArmy2.Main>();
            Assert.True(RunUntil(() => StateName == "LoadFailedState", 30));
            // The failure is shown in a message box whose current id is "fatal"; closing that id
            // below is what retries the load.
            Assert.Equal("fatal", DalriVex.FlatArmy2.Main.Instance.Data.GetString(MessageBox.Fields.CurrentId, "fatal"));

            StartBackend();
            // Closing the fatal box with button 0 re-enters LoadDataState at once, and this time
            // the backend is running.
            DalriVex.FlatArmy2.Main.Send("messagebox_closed", null, "fatal", 0);
            Assert.Equal("LoadDataState", StateName);
            Assert.True(RunUntil(() => StateName == "TutorialCombatState", 30));
        }

        [Fact]
        public void PlayInEachCombatModeReachesItsState()
        {
            StartInHangar();
            var main = DalriVex.FlatArmy2.Main.Instance;

            DalriVex.FlatArmy2.Main.Send("set_mission_type_tab", null, CombatModeEnum.Offline);
            DalriVex.FlatArmy2.Main.Send("play");
            Assert.True(RunUntil(() => StateName == "CombatState", 10));
            // In offline mode the room is already at least waiting for other players when combat
            // begins.
            Assert.True(main.PhotonClient.CurrentRoom.GameStatus >= GameRoom.GameStatusEnum.WaitForOtherPlayers);
            DalriVex.FlatArmy2.Main.Send("messagebox_closed", null, "leave", 0);
            Assert.Equal("HangarState", StateName);

            // Online once the Photon client has reached the lobby.
            DalriVex.FlatArmy2.Main.Send("set_mission_type_tab", null, CombatModeEnum.Online);
            // Switching the tab to online starts the online client; play is sent only once the
            // client reports Ready.
            Assert.True(RunUntil(() => main.OnlineClient.Status == OnlineClientStatusEnum.Ready, 10));
            Assert.False(main.IsOfflineMode);
            DalriVex.FlatArmy2.Main.Send("play");
            Assert.True(RunUntil(() => StateName == "CombatState", 10));
            // The offline match started at once; online the master's room waits for others.
            Assert.Equal(1, Log.Count(l => l.Contains("ROOM CLOSED")));
            DalriVex.FlatArmy2.Main.Send("back");
            // Back raises the leave question, and closing it with "leave" and button 0 returns to
            // the hangar within the same call.
            DalriVex.FlatArmy2.Main.Send("messagebox_closed", null, "leave", 0);
            Assert.Equal("HangarState", StateName);

            // The hangar connects again (a match without its level prefab disconnects).
            Assert.True(RunUntil(() => main.OnlineClient.Status == OnlineClientStatusEnum.Ready, 10));
            DalriVex.FlatArmy2.Main.Send("set_mission_type_tab", null, CombatModeEnum.Friends);
            DalriVex.FlatArmy2.Main.Send("play");
            // Friends mode does not start a match directly: play opens squad setup on the team
            // setup panel.
            Assert.Equal("SquadSetupState", StateName);
            Assert.Equal(PanelEnum.TeamSetupCombat, main.CurrentPanel);
            // The squad's master alone starts: the squad room, then the match.
            DalriVex.FlatArmy2.Main.Send(SquadSetupState.PlayButton);
            Assert.True(RunUntil(() => StateName == "CombatState", 10));
            Assert.Contains("JoinSquadRoomState", Transitions);
        }

        [Fact]
        public void ResumeAfterThirtyMinutesRestartsFromInitState()
        {
            StartBackend();
            new GameObject("Main").AddComponent<DalriVex.FlatArmy2.Main>();
            Assert.True(RunUntil(() => StateName == "TutorialCombatState", 30));

            EngineLoop.SendApplicationPause(true);
            EngineLoop.SendApplicationPause(false);
            // A pause and resume within the time limit keeps the current state.
            Assert.Equal("TutorialCombatState", StateName);

            EngineLoop.SendApplicationPause(true);
            // pauseTime is private, so reflection sets it 31 minutes back, past the thirty-minute
            // limit, without any waiting.
            typeof(DalriVex.FlatArmy2.Main).GetField("pauseTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(DalriVex.FlatArmy2.Main.Instance, DateTime.UtcNow.AddMinutes(-31));
            EngineLoop.SendApplicationPause(false);
            // Resuming past the limit restarts the flow. The machine has already passed InitState
            // and reached LoadDataState by the time the call returns, as the count of two
            // InitState transitions confirms.
            Assert.Equal("LoadDataState", StateName);
            Assert.True(RunUntil(() => StateName == "TutorialCombatState", 30));
            Assert.Equal(2, Transitions.Count(t => t == "InitState"));
        }

        #endregion
    }
}
