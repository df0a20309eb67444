// Stand-in for the Unity engine's Animator, Animation, AnimationState, AnimationClip and
// RuntimeAnimatorController: nothing moves; the parameters and the current state (name and
// normalized time) are kept as plain values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float time;

        public float normalizedTime { get { return time; } }
        /// <summary>
        /// Fixed at 0 and false here, whatever state is set; Unity reports the length and looping
        /// of the state that is playing.
        /// </summary>
        public float length { get { return 0f; } }
        public bool loop { get { return false; } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string stateName;
        float normalizedTime;

        [field: SerializeField]
        public float speed { get; set; } = 1f;
        [field: SerializeField]
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int v;
            return ints.TryGetValue(name, out v) ? v : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            // The trigger stays true in the bool table until SetBool writes that name again; Unity
            // clears a trigger once a transition uses it.
            bools[name] = true;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void ForceStateNormalizedTime(float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        /// <summary>
        /// The layer index is ignored, and the time stays where Play or ForceStateNormalizedTime
        /// left it because nothing advances it; in Unity it grows as the state plays.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = stateName, time = normalizedTime };
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public AnimationClip clip { get; internal set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;

        [field: SerializeField]
        public AnimationClip clip { get; set; }

        // Clips are art and are not loaded: a state is made for any name asked for.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState(name);
                    states[name] = s;
                }
                return s;
            }
        }

        public bool Play()
        {
            return Play(clip != null ? clip.name : null);
        }

        public bool Play(string animation)
        {
            // Any non-null name plays because the indexer makes a state for it; Unity returns
            // false when no clip exists for the name.
            if (animation == null)
                return false;
            Start(animation);
            return true;
        }

        public bool Play(string animation, PlayMode mode)
        {
            // The mode is ignored, and the state that was playing is stopped either way.
            return Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            // Switches at once and ignores fadeLength; Unity blends the weights over that time.
            Start(animation);
        }

        void Start(string animation)
        {
            if (playing != null)
                this[playing].enabled = false;
            AnimationState s = this[animation];
            s.enabled = true;
            s.time = 0f;
            s.normalizedTime = 0f;
            s.weight = 1f;
            playing = animation;
        }

        public IEnumerator GetEnumerator()
        {
            // Lists only the states made so far through the indexer, Play or CrossFade; Unity
            // lists one for each clip on the component.
            return new List<AnimationState>(states.Values).GetEnumerator();
        }
    }
}
