// Stand-in for Unity's legacy UnityEngine.Animation: any clip name is accepted and its state kept as
// plain values; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // The clip names are kept (and copied by Instantiate); the states are runtime values.
        private readonly List<string> clips = new List<string>();
        [NonSerialized]
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    state = new AnimationState(name);
                    states[name] = state;
                    if (!clips.Contains(name))
                    {
                        clips.Add(name);
                    }
                }
                return state;
            }
        }

        public int GetClipCount() { return clips.Count; }

        public bool IsPlaying(string name)
        {
            AnimationState state;
            return states.TryGetValue(name, out state) && state.enabled;
        }

        // Play and CrossFade stop the other clips of the same layer; the fade is instant here.
        public bool Play(string name)
        {
            AnimationState target = this[name];
            foreach (AnimationState state in states.Values)
            {
                if (state != target && state.layer == target.layer)
                {
                    StopState(state);
                }
            }
            target.enabled = true;
            target.weight = 1f;
            target.time = 0f;
            return true;
        }

        public void CrossFade(string name, float fadeLength = 0.3f)
        {
            bool playing = IsPlaying(name);
            float time = this[name].time;
            Play(name);
            if (playing)
            {
                this[name].time = time;
            }
        }

        public void Blend(string name, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState state = this[name];
            state.enabled = true;
            state.weight = targetWeight;
        }

        public void Stop(string name) { StopState(this[name]); }

        public void SyncLayer(int layer)
        {
        }

        private static void StopState(AnimationState state)
        {
            state.enabled = false;
            state.weight = 0f;
            state.time = 0f;
        }
    }
}
