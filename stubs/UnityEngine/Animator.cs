// Stand-in of the Unity engine: Animator. No animation is played; parameters are stored, and the current state is the last one named in Play. Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName != null && (stateName == name || stateName.EndsWith("." + name)); }
    }

    public class Animator : Behaviour
    {
        // Parameters the game has set, with their type and value.
        readonly Dictionary<string, KeyValuePair<AnimatorControllerParameterType, object>> values = new Dictionary<string, KeyValuePair<AnimatorControllerParameterType, object>>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters
        {
            // Only parameters the game has set appear here; Unity lists the controller's own
            // parameters.
            get { return values.Select(p => new AnimatorControllerParameter { name = p.Key, type = p.Value.Key }).ToArray(); }
        }

        void Set(string name, AnimatorControllerParameterType type, object value) { values[name] = new KeyValuePair<AnimatorControllerParameterType, object>(type, value); }
        T Get<T>(string name) { return values.TryGetValue(name, out var v) && v.Value is T t ? t : default(T); }

        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value); }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return Get<int>(name); }
        /// <summary>
        /// Stays true until ResetTrigger; in Unity a transition that fires resets it.
        /// </summary>
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, true); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, false); }
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        public void Play(string stateName) { Play(stateName, 0, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// Takes effect at once here; Unity switches state at the next Animator update, and
        /// normalizedTime, ignored here, sets where the state starts.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { states[Math.Max(layer, 0)] = stateName; }

        // Advances the animation by deltaTime; there is no animation here.
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = states.TryGetValue(layerIndex, out var s) ? s : null };
        }
    }
}
