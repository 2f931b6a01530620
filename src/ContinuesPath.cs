using System.Collections.Generic;
using UnityEngine;

namespace DalriVex
{
    /// <summary>
    /// A queue of steps run one per Update: the head step runs until it answers Next (a void step
    /// always does), Wait keeps it for the next Update, Error drops the whole queue.
    /// </summary>
    public class ContinuesPath
    {
        private readonly List<DContinueActionWithPath> steps = new List<DContinueActionWithPath>();
        private float stepStart = -1f;

        /// <summary>
        /// Seconds since the head step first ran; 0 on its first run.
        /// </summary>
        public float DeltaF
        {
            get { return stepStart < 0f ? 0f : Time.time - stepStart; }
        }

        public int Count
        {
            get { return steps.Count; }
        }

        public void Add(DContinueActionWithPath step)
        {
            steps.Add(step);
        }

        public void Add(DContinueAction step)
        {
            steps.Add(p => step());
        }

        public void Add(DContinueVoidAction step)
        {
            steps.Add(p =>
            {
                step();
                return Statuses.Next;
            });
        }

        public void Clear()
        {
            steps.Clear();
            stepStart = -1f;
        }

        public void Update()
        {
            if (steps.Count == 0)
                return;
            var step = steps[0];
            if (stepStart < 0f)
                stepStart = Time.time;
            // A step may add steps or clear the path while it runs.
            var status = step(this);
            if (status == Statuses.Error)
            {
                Clear();
            }
            else if (status == Statuses.Next && steps.Count > 0 && steps[0] == step)
            {
                steps.RemoveAt(0);
                stepStart = -1f;
            }
        }
    }
}
