// Stand-in for Unity's player loop: the host runs frames (Start, FixedUpdate, Update, coroutines, LateUpdate, Destroys) or resets the engine for a test.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const int PhaseUpdate = 0;
        internal const int PhaseFixed = 1;
        internal const int PhaseEnd = 2;

        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float at;
            internal float repeat;
        }

        internal static int phase;
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

        // Seconds of game time per frame (also Time.fixedDeltaTime).
        public static float FixedStep { get; set; } = 0.02f;

        // One frame: time advances by FixedStep, pending Start()s, FixedUpdate and WaitForFixedUpdate,
        // Update, Invoke timers, coroutines, LateUpdate, WaitForEndOfFrame, due Destroys, scene loads.
        public static void RunFrame()
        {
            Time.Advance(FixedStep);
            var behaviours = MonoBehaviour.live.ToArray();
            foreach (var mb in behaviours)
            {
                if (mb.isEnabled && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    mb.Send("Start");
                }
            }
            // FixedUpdate and WaitForFixedUpdate coroutines run exactly once per frame here; Unity
            // runs FixedUpdate zero or more times a frame, as elapsed time requires.
            phase = PhaseFixed;
            Broadcast(behaviours, "FixedUpdate");
            RunCoroutines();
            phase = PhaseUpdate;
            Broadcast(behaviours, "Update");
            RunInvokes();
            RunCoroutines();
            Broadcast(behaviours, "LateUpdate");
            phase = PhaseEnd;
            RunCoroutines();
            phase = PhaseUpdate;
            RunDestroys();
            SceneManager.RunPendingLoads();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        // Destroys every object (OnDisable/OnDestroy run) and clears the engine's statics.
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.transform == null || go.transform.parent == null)
                {
                    Object.DestroyNow(go);
                }
            }
            GameObject.all.Clear();
            MonoBehaviour.live.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            phase = PhaseUpdate;
            FixedStep = 0.02f;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Input.TestTouches = null;
            AndroidJavaObject.StaticCalls.Clear();
        }

        public static void SendApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (var mb in MonoBehaviour.live.ToArray())
            {
                if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                {
                    mb.Send(message, args);
                }
            }
        }

        static void Broadcast(MonoBehaviour[] behaviours, string message)
        {
            foreach (var mb in behaviours)
            {
                if (mb.started && mb.isEnabled && !mb.destroyed)
                {
                    mb.Send(message);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in coroutines)
            {
                if (co.owner == owner && match(co))
                {
                    co.done = true;
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && co.Ready(phase))
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!inv.owner)
                {
                    invokes.Remove(inv);
                }
                else if (Time.time + 1e-4f >= inv.at && invokes.Contains(inv))
                {
                    if (inv.repeat > 0f)
                    {
                        inv.at += inv.repeat;
                    }
                    else
                    {
                        invokes.Remove(inv);
                    }
                    inv.owner.Send(inv.method);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float at)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, at));
        }

        static void RunDestroys()
        {
            var due = destroys.FindAll(d => d.Value <= Time.time + 1e-4f);
            destroys.RemoveAll(d => d.Value <= Time.time + 1e-4f);
            foreach (var d in due)
            {
                Object.DestroyNow(d.Key);
            }
        }
    }
}
