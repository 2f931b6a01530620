/*
 * Runs scheduled work for one target object from its owner's per-frame Service call. At
 * construction it scans the target's methods by reflection for Timer attributes and records each
 * as a repeating or one-time timer. One-off delegate tasks can also be queued, optionally under a
 * key so a later one replaces it. Service fires due timers first, then due tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace DalriVex
{
    public class TimersManager
    {
        /// <summary>
        /// Marks a parameterless instance method to be called every delay seconds, or once after
        /// delay when oneTime is set; several attributes on one method give separate timers.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
        public class Timer : Attribute
        {
            public float delay;
            public bool oneTime;

            public Timer(float delay, bool oneTime = false)
            {
                this.delay = delay;
                this.oneTime = oneTime;
            }
        }

        private class TimerInfo
        {
            public Timer timer;
            public MethodInfo method;
            public float lastCall;
            public bool enabled;
        }

        private List<TimerInfo> timers;
        private List<Task> tasks;

        private object target;

        /// <summary>
        /// Without a target the manager scans its own type, which only finds timers declared on a
        /// subclass.
        /// </summary>
        public TimersManager()
        {
            Init(this);
        }

        public TimersManager(object target)
        {
            Init(target);
        }

        protected void Init(object target)
        {
            this.target = target;
            tasks = new List<Task>();
            timers = new List<TimerInfo>();
            // Public and non-public instance methods are both scanned; static ones are not.
            var methods = target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            foreach (var m in methods)
            {
                var attrs = m.GetCustomAttributes(true);
                foreach (var attr in attrs)
                {
                    if (attr is Timer)
                    {
                        var timer = attr as Timer;
                        // A repeating timer starts at -delay so it fires on the first Service
                        // call; a one-time timer with delay 1 created at time 5 fires on the first
                        // frame from time 6.
                        var info = new TimerInfo()
                        {
                            timer = timer,
                            method = m,
                            lastCall = timer.oneTime ? Time.time : -timer.delay,
                            enabled = true
                        };
                        timers.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Re-scanning also drops every queued task and re-arms spent one-time timers.
        /// </summary>
        protected void ResetTimers()
        {
            Init(target);
        }

        public void AddUniqueTask(string key, float delay, Action task) 
        {
            RemoveTask(key);
            Add(delay, task, key);
        }

        /// <summary>
        /// A null or empty key removes nothing; otherwise only the first task with that key goes.
        /// </summary>
        public void RemoveTask(string key)
        {
            var t = tasks.FirstOrDefault(o => o.Key == key);
            if (!string.IsNullOrEmpty(key) && t != null)
                tasks.Remove(t);
        }

        public void AddTask(float delay, Action task)
        {
            Add(delay, task, null);
        }

        /// <summary>
        /// CallTime is absolute game time, so a delay of 0 runs on the next Service call.
        /// </summary>
        protected void Add(float delay, Action task, string key)
        {
            var dTask = new Task()
            {
                Key = key,
                Action = task,
                CallTime = Time.time + delay,
            };
            tasks.Add(dTask);
        }
        class Task
        {
            public string Key { get; set; }
            public float CallTime { get; set; }
            public Action Action { get; set; }
        }

        public virtual void Service()
        {
            for (var i = 0; i < timers.Count; i++)
            {
                var timerInfo = timers[i];
                if (!timerInfo.enabled || Time.time - timerInfo.lastCall < timerInfo.timer.delay)
                    continue;
                // The actual call time is stored, so a late frame shifts later calls back instead
                // of catching up.
                timerInfo.lastCall = Time.time;
                timerInfo.method.Invoke(target, null);
                if (timerInfo.timer.oneTime)
                    timerInfo.enabled = false;
            }
            // A copy is iterated so a task may add or remove tasks while running; an exception
            // from one task is logged and the rest still run.
            var readyTasks = tasks.ToArray();
            foreach (var readyTask in readyTasks)
            {
                if (Time.time < readyTask.CallTime) continue;
                tasks.Remove(readyTask);
                try
                {
                    readyTask.Action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
