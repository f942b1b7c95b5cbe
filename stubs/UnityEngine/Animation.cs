// Stand-in for the game engine's legacy Animation (UnityEngine): the clips it holds by name, their states
// (speed, wrap mode, layer, length) and which ones are playing; no pose is computed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }

        public WrapMode wrapMode { get; set; }
    }

    [System.Serializable]
    public class AnimationState
    {
        internal float _startTime;

        public AnimationClip clip { get; internal set; }

        public string name { get; set; }

        public bool enabled { get; set; }

        public float speed { get; set; } = 1f;

        /// <summary>
        /// This stub never advances time while a state plays, unlike Unity, where it moves on every
        /// frame; Running works out elapsed play from _startTime instead.
        /// </summary>
        public float time { get; set; }

        public int layer { get; set; }

        public WrapMode wrapMode { get; set; }

        public float length => clip != null ? clip.length : 0f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> _states = new List<AnimationState>(); // copied with the object, each state its own

        public AnimationClip clip { get; set; }

        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in _states)
                    if (s.name == name) return s;
                return null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            _states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
            if (this.clip == null) this.clip = clip;
        }

        public void RemoveClip(string clipName) => _states.RemoveAll(s => s.name == clipName);

        // Playing: a state runs from its start until its length at its speed has passed (a looping one until stopped).
        bool Running(AnimationState s)
        {
            if (!s.enabled || Time.time < s._startTime) return s.enabled;
            WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
            return s.time + (Time.time - s._startTime) * System.Math.Abs(s.speed) < s.length;
        }

        // When the states now playing end (a looping one: never).
        float EndOfPlaying()
        {
            float end = Time.time;
            foreach (AnimationState s in _states)
            {
                if (!Running(s)) continue;
                float speed = System.Math.Abs(s.speed);
                end = System.Math.Max(end, speed > 0f ? s._startTime + (s.length - s.time) / speed : float.PositiveInfinity);
            }
            return end;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && Running(s);
        }

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in _states)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.enabled = false;
            state.enabled = true;
            state._startTime = Time.time;
            return true;
        }

        /// <summary>
        /// Switches at once with no blend, the same as Play with StopSameLayer, while Unity fades
        /// the clip in over a fade length.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);

        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers);

        /// <summary>
        /// Restarts the named state itself from time 0, unlike Unity, which plays a queued copy of
        /// the state and returns that copy.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            AnimationState state = this[animation];
            if (state == null) return null;
            float start = queue == QueueMode.PlayNow ? Time.time : EndOfPlaying();
            state.enabled = true;
            state.time = 0f;
            state._startTime = start;
            return state;
        }

        /// <summary>
        /// Only disables the states and keeps their time, while Unity's Stop also rewinds them to
        /// the start.
        /// </summary>
        public void Stop()
        {
            foreach (AnimationState s in _states) s.enabled = false;
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.enabled = false;
        }

        public void Rewind()
        {
            foreach (AnimationState s in _states) Rewind(s.name);
        }

        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s == null) return;
            s.time = 0f;
            s._startTime = Time.time;
        }

        public IEnumerator GetEnumerator() => _states.ToArray().GetEnumerator();
    }
}
