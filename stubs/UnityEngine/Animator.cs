// Stand-in for the Unity engine: Animator, which plays nothing and records the parameters,
// triggers and states it is given, for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        public List<string> triggers = new List<string>();
        public List<string> playedStates = new List<string>();
        public float speed = 1f;

        internal override void ResetForClone()
        {
            base.ResetForClone();
            parameters = new Dictionary<string, object>(parameters);
        }

        /// <summary>
        /// Nothing here consumes a trigger, so it stays true until ResetTrigger, where in Unity a
        /// transition that uses it clears it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void Play(string stateName) { playedStates.Add(stateName); }
        /// <summary>
        /// The layer and normalized time are ignored here, where Unity starts the state on that
        /// layer at that point.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { playedStates.Add(stateName); }

        /// <summary>The state last played; no state when none was.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = playedStates.Count == 0 ? 0 : StringToHash(playedStates[playedStates.Count - 1]) };
        }

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
                hash = hash * 31 + c;
            return hash;
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
    }
}
