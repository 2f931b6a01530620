// Stand-in for Unity's UnityEngine.MonoBehaviour: message methods found by reflection, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;
        [NonSerialized]
        internal bool isEnabled;

        // Awake on the first activation, then OnEnable if the behaviour is enabled.
        internal void Activate()
        {
            if (destroyed)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !isEnabled && !destroyed && gameObject.activeInHierarchy)
            {
                isEnabled = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate(bool stopCoroutines)
        {
            if (isEnabled)
            {
                isEnabled = false;
                Send("OnDisable");
            }
            if (stopCoroutines)
            {
                StopAllCoroutines();
            }
        }

        internal override void DestroyComponent()
        {
            if (destroyed)
            {
                return;
            }
            Deactivate(true);
            if (awoken)
            {
                Send("OnDestroy");
            }
            CancelInvoke();
            destroyed = true;
            live.Remove(this);
        }

        // Calls the message method if this behaviour has one; exceptions are logged as Unity does.
        internal bool Send(string message, params object[] args)
        {
            var method = FindMethod(GetType(), message, args.Length);
            if (method == null)
            {
                return false;
            }
            try
            {
                if (method.Invoke(this, args) is IEnumerator routine && gameObject.activeInHierarchy)
                {
                    StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = Tuple.Create(type, name, argCount);
            MethodInfo found;
            if (!methods.TryGetValue(key, out found))
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methods[key] = found;
            }
            return found;
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var method = FindMethod(GetType(), methodName, 1) ?? FindMethod(GetType(), methodName, 0);
            var args = method.GetParameters().Length == 1 ? new[] { value } : new object[0];
            var co = StartCoroutine((IEnumerator)method.Invoke(this, args));
            if (co != null)
            {
                co.method = methodName;
            }
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.method == methodName); }

        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.owner == this); }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        public bool IsInvoking() { return EngineLoop.invokes.Exists(i => i.owner == this); }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.invokes.Exists(i => i.owner == this && i.method == methodName);
        }
    }
}
