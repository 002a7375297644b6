// Stand-in for UnityEngine's animation (Animator, Animation, clips and controllers) (Unity engine): parameters and the played state are kept, time runs, nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    // A blank clip lasts one second.
    public class AnimationClip : Object
    {
        public float length { get; internal set; }

        public AnimationClip()
        {
            length = 1f;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        private readonly float _normalizedTime;
        private readonly float _length;
        private readonly float _speed;

        internal AnimatorStateInfo(string name, float normalizedTime, float length, float speed)
        {
            _name = name ?? string.Empty;
            _normalizedTime = normalizedTime;
            _length = length;
            _speed = speed;
        }

        public float normalizedTime { get { return _normalizedTime; } }
        public float length { get { return _length; } }
        public float speed { get { return _speed; } }
        public int shortNameHash { get { return Animator.StringToHash(_name); } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + _name); } }

        public bool IsName(string name)
        {
            return name == _name || name == "Base Layer." + _name;
        }
    }

    // The current state is the last one played (the default state "" until then). Its clip is a
    // blank one second long, so normalizedTime is the scaled seconds since it started times speed.
    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;

        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> _triggers = new Dictionary<string, bool>();
        private readonly Dictionary<int, string> _stateNames = new Dictionary<int, string>();
        private string _state = string.Empty;
        private float _speed = 1f;
        private float _markTime;
        private float _markNormalized;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public Animator()
        {
            _markTime = Now();
        }

        public float speed
        {
            get { return _speed; }
            set
            {
                _markNormalized = CurrentNormalizedTime();
                _markTime = Now();
                _speed = value;
            }
        }

        /// <summary>
        /// This is FNV-1a over the string's chars, not Unity's own hash function, so hashes saved
        /// from Unity need not match these.
        /// </summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261u;
            foreach (char c in name ?? string.Empty)
            {
                hash = (hash ^ c) * 16777619u;
            }
            return (int)hash;
        }

        /// <summary>
        /// Triggers are only stored; no transition runs and nothing consumes them, so one stays set
        /// until ResetTrigger.
        /// </summary>
        public void SetTrigger(string name)
        {
            _triggers[name] = true;
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            _ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return _ints.TryGetValue(name, out value) ? value : 0;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            string name = stateName ?? string.Empty;
            _stateNames[StringToHash(name)] = name;
            StartState(name, normalizedTime);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            if (!_stateNames.TryGetValue(stateNameHash, out name))
            {
                // An unknown hash still starts a state named by its number; Unity warns that the
                // state was not found and stays put.
                name = stateNameHash == StringToHash(_state) ? _state : stateNameHash.ToString();
            }
            StartState(name, normalizedTime);
        }

        // Nothing is recorded, so there is no playback to stop.
        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer index is ignored.
            return new AnimatorStateInfo(_state, CurrentNormalizedTime(), StateLength, _speed);
        }

        // Called by the frame loop when the object turns active: the default state starts over.
        private void OnEnable()
        {
            _state = string.Empty;
            _markNormalized = 0f;
            _markTime = Now();
        }

        private void StartState(string name, float normalizedTime)
        {
            bool sameState = name == _state;
            float start;
            if (!float.IsNegativeInfinity(normalizedTime))
            {
                start = normalizedTime;
            }
            else
            {
                // Playing the running state again without a time keeps its time, as Unity does.
                start = sameState ? CurrentNormalizedTime() : 0f;
            }
            _state = name;
            _markNormalized = start;
            _markTime = Now();
        }

        private float CurrentNormalizedTime()
        {
            return _markNormalized + (Now() - _markTime) * _speed / StateLength;
        }

        private static float Now()
        {
            return Time.time;
        }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; }
        public float length { get; internal set; }

        internal AnimationState(string name, float length)
        {
            this.name = name;
            this.length = length;
            speed = 1f;
        }
    }

    // Legacy Animation: Play starts the clip, which plays until Stop.
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private AnimationClip _clip;
        private bool _playing;

        public AnimationClip clip
        {
            // Never null here, since a missing clip becomes a blank one; Unity returns null when
            // no default clip is set.
            get
            {
                if (_clip == null)
                {
                    _clip = new AnimationClip();
                }
                return _clip;
            }
            set { _clip = value; }
        }

        public bool isPlaying { get { return _playing; } }

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name gets a new state that is kept; Unity returns null for a name
                // with no clip.
                string key = name ?? string.Empty;
                AnimationState state;
                if (!_states.TryGetValue(key, out state))
                {
                    float length = clip.name == key ? clip.length : 0f;
                    state = new AnimationState(key, length);
                    _states[key] = state;
                }
                return state;
            }
        }

        /// <summary>
        /// Always returns true; Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play()
        {
            _playing = true;
            return true;
        }

        public void Stop()
        {
            _playing = false;
        }
    }
}
