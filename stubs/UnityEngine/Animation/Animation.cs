// Stand-in for Unity's animation (AnimationModule's AnimationClip, Animation, AnimationState, Animator,
// AnimatorStateInfo; CoreModule's AnimationCurve): nothing moves, but a played clip runs for its length on the
// frame loop and then sends its events with SendMessage. Clips are asset data the start gives, as a scene's
// assets would: new AnimationClip("Open", 0.25f, "OnAnimationOpened"), then Animator.AddClip or Animation.AddClip.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [SerializeField]
        private float clipLength;

        [SerializeField]
        private List<string> endEvents = new List<string>();

        public AnimationClip()
        {
        }

        /// <summary>
        /// A clip of the given length whose events, named by their functions, all fire at its end.
        /// </summary>
        public AnimationClip(string name, float length, params string[] endEvents)
        {
            this.name = name;
            this.clipLength = length;
            this.endEvents.AddRange(endEvents);
        }

        public float length
        {
            get { return this.clipLength; }
        }

        internal void SendEndEvents(GameObject target)
        {
            foreach (string function in this.endEvents)
            {
                target.SendMessage(function, null, SendMessageOptions.RequireReceiver);
            }
        }
    }

    /// <summary>
    /// A clip being played: its time runs with the frame loop until the clip's end, where the events are sent.
    /// </summary>
    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }

        public float speed { get; set; } = 1f;

        internal float Time { get; private set; }

        internal bool Playing { get; set; }

        internal void Start(float normalizedTime)
        {
            this.Time = normalizedTime * this.clip.length;
            this.Playing = true;
        }

        internal void Advance(GameObject target)
        {
            if (this.Playing)
            {
                this.Time += UnityEngine.Time.deltaTime * this.speed;
                if (this.Time >= this.clip.length)
                {
                    this.Playing = false;
                    this.clip.SendEndEvents(target);
                }
            }
        }
    }

    /// <summary>
    /// Legacy Animation component: plays its clips by name, the first added is the default clip.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField]
        private List<AnimationClip> clips = new List<AnimationClip>();

        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip
        {
            get { return this.clips.FirstOrDefault(); }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationClip found = this.clips.FirstOrDefault(c => c.name == name);
                if (found != null && !this.states.ContainsKey(name))
                {
                    this.states[name] = new AnimationState(found);
                }

                return found == null ? null : this.states[name];
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationClip copy = Instantiate(clip);
            copy.name = newName;
            this.clips.Add(copy);
        }

        public bool Play()
        {
            return this.clip != null && this.Play(this.clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null || !this.isActiveAndEnabled)
            {
                return false;
            }

            foreach (AnimationState other in this.states.Values)
            {
                other.Playing = false;
            }

            state.Start(0f);
            return true;
        }

        private void Update()
        {
            foreach (AnimationState state in this.states.Values.ToList())
            {
                state.Advance(this.gameObject);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;

        internal AnimatorStateInfo(string stateName, float length)
        {
            this.stateName = stateName;
            this.length = length;
        }

        public float length { get; }

        public bool IsName(string name)
        {
            return this.stateName == name;
        }
    }

    /// <summary>
    /// Animator with one state per clip (named as the clip) on its layer; a layer starts in its first clip's
    /// state each time the object is enabled.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        private class StateClip
        {
            public AnimationClip clip;

            public int layer;
        }

        [SerializeField]
        private List<StateClip> stateClips = new List<StateClip>();

        private readonly Dictionary<int, AnimationState> current = new Dictionary<int, AnimationState>();

        public void AddClip(AnimationClip clip, int layer = 0)
        {
            this.stateClips.Add(new StateClip { clip = clip, layer = layer });
        }

        public void Play(string stateName)
        {
            this.Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            StateClip state = this.stateClips.FirstOrDefault(s => s.clip.name == stateName && (layer < 0 || s.layer == layer));
            if (state == null || !this.isActiveAndEnabled)
            {
                Debug.LogWarning("Animator.Play: no state " + stateName + " playing on " + this.name);
                return;
            }

            this.current[state.layer] = new AnimationState(state.clip);
            this.current[state.layer].Start(normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            this.Play(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return this.current.TryGetValue(layerIndex, out AnimationState state) ? new AnimatorStateInfo(state.clip.name, state.clip.length) : default(AnimatorStateInfo);
        }

        private void OnEnable()
        {
            this.current.Clear();
            foreach (StateClip first in this.stateClips.GroupBy(s => s.layer).Select(g => g.First()))
            {
                this.current[first.layer] = new AnimationState(first.clip);
                this.current[first.layer].Start(0f);
            }
        }

        private void Update()
        {
            foreach (AnimationState state in this.current.Values.ToList())
            {
                state.Advance(this.gameObject);
            }
        }
    }

    /// <summary>
    /// A curve through its keys, straight between them and flat past the ends; no keys gives 0.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys.OrderBy(k => k.time).ToArray();
        }

        public float Evaluate(float time)
        {
            if (this.keys.Length == 0)
            {
                return 0f;
            }

            int next = Array.FindIndex(this.keys, k => k.time >= time);
            if (next <= 0)
            {
                return next == 0 ? this.keys[0].value : this.keys[this.keys.Length - 1].value;
            }

            Keyframe a = this.keys[next - 1], b = this.keys[next];
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;

        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
