// Stand-in for Unity's Animator, as state only: there is no controller or state machine, so
// parameters keep the values they are given (a trigger stays set until ResetTrigger; GetBool reads
// it, as Unity's GetBool does for trigger parameters), and Play records the state it is asked for,
// which GetCurrentAnimatorStateInfo then reports.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string stateName) => name == stateName;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        /// <summary>Enters the state on that layer (-1 means the base layer), at the given normalized time (default 0).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => states[Math.Max(layer, 0)] = new AnimatorStateInfo { name = stateName, normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };

        /// <summary>Back to the default state with every parameter at its default.</summary>
        public void Rebind() { bools.Clear(); floats.Clear(); states.Clear(); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => states.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default;
    }
}
