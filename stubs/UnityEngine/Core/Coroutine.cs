// Stand-in for Unity's UnityEngine.Coroutine: a running IEnumerator resumed by the frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        object wait;
        int waitFrame;
        int waitPhase;
        float until;

        internal Coroutine()
        {
        }

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            wait = routine.Current;
            waitFrame = Time.frameCount;
            waitPhase = EngineLoop.phase;
            if (wait is WaitForSeconds seconds)
            {
                until = Time.time + seconds.seconds;
            }
            else if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
            {
                wait = EngineLoop.StartCoroutine(owner, nested, null);
            }
        }

        internal bool Ready(int phase)
        {
            if (!owner)
            {
                done = true;
                return false;
            }
            bool later = Time.frameCount > waitFrame;
            if (wait is WaitForFixedUpdate)
            {
                return phase == EngineLoop.PhaseFixed && later;
            }
            if (wait is WaitForEndOfFrame)
            {
                return phase == EngineLoop.PhaseEnd && (later || waitPhase != EngineLoop.PhaseEnd);
            }
            if (phase != EngineLoop.PhaseUpdate)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return later && Time.time + 1e-4f >= until;
            }
            if (wait is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            if (wait is Coroutine child)
            {
                return child.done;
            }
            if (wait is AsyncOperation operation)
            {
                return operation.isDone;
            }
            return later;
        }
    }
}
