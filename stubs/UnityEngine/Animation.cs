// Stand-in for the engine's animation: Animator (keeps its current state; clip lengths from its controller), the legacy Animation
// component and AnimationClip. Nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animation clip; a scene or prefab sets its length (seconds).</summary>
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
            name = "";
        }

        public float length { get; set; }
    }

    /// <summary>The controller of an Animator: the clips a scene or prefab gave it.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    /// <summary>The state an Animator is in.</summary>
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float startTime;

        public float length { get; internal set; }

        /// <summary>Time in the state as a fraction of its clip's length (0 for a clip of no length).</summary>
        public float normalizedTime => length > 0f ? (Time.time - startTime) / length : 0f;

        public bool IsName(string name) => stateName == name || (stateName != null && stateName.EndsWith("." + name));
    }

    /// <summary>Plays states by name; keeps the current one and when it started. The controller defaults to one without clips.</summary>
    public class Animator : Behaviour
    {
        string state;
        float stateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public float speed { get; set; } = 1f;

        /// <summary>True once the animator is active with a controller.</summary>
        public bool isInitialized => isActiveAndEnabled && runtimeAnimatorController != null;

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateStart = Time.time - normalizedTime * ClipLength(stateName);
        }

        float ClipLength(string clipName)
        {
            foreach (AnimationClip c in runtimeAnimatorController?.animationClips ?? new AnimationClip[0])
            {
                if (c != null && c.name == clipName)
                {
                    return c.length;
                }
            }
            return 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { stateName = state, startTime = stateStart, length = ClipLength(state) };
    }

    /// <summary>A clip's playback in a legacy Animation: time runs at speed from Play.</summary>
    public class AnimationState
    {
        internal AnimationClip clip;
        internal float playStart;
        internal float timeAtStart;
        internal bool playing;
        float speedValue = 1f;

        public string name { get; internal set; }
        public float length => clip != null ? clip.length : 0f;

        public float speed
        {
            get => speedValue;
            set
            {
                timeAtStart = time;
                playStart = Time.time;
                speedValue = value;
            }
        }

        public float time
        {
            get => playing ? timeAtStart + (Time.time - playStart) * speedValue : timeAtStart;
            set
            {
                timeAtStart = value;
                playStart = Time.time;
            }
        }
    }

    /// <summary>The legacy animation component: named clips, one playing at a time.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

        public void AddClip(AnimationClip clip, string newName) =>
            states[newName] = new AnimationState { clip = clip, name = newName };

        public AnimationClip GetClip(string name) => this[name]?.clip;

        /// <summary>Plays the named clip from its start; false when there is no such clip.</summary>
        public bool Play(string animation)
        {
            if (!states.TryGetValue(animation, out AnimationState s))
            {
                return false;
            }
            foreach (AnimationState other in states.Values)
            {
                other.playing = false;
                other.time = 0f;
            }
            s.playing = true;
            s.time = 0f;
            return true;
        }
    }
}
