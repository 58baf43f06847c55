// Stand-in for Unity's Animator: it holds the parameters of its controller and their values. The host defines
// the parameters (as the controller asset would). Its current state advances in time; a parameter that changes
// restarts it, as a controller moving to the state for that value would. Nothing is animated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; internal set; }
    }

    public partial class Animator : Behaviour
    {
        private readonly List<AnimatorControllerParameter> parameterList = new();
        private readonly Dictionary<int, float> values = new();

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var ch in name) hash = (hash ^ ch) * 16777619;
                return hash;
            }
        }

        /// Host: defines a parameter of the controller.
        public void AddParameter(string name, AnimatorControllerParameterType type)
            => parameterList.Add(new AnimatorControllerParameter { name = name, type = type });

        public int parameterCount => parameterList.Count;
        public AnimatorControllerParameter GetParameter(int index) => parameterList[index];

        private float Get(int id) => values.TryGetValue(id, out var v) ? v : 0f;
        private void Set(int id, float value)
        {
            if (parameterList.Any(p => p.nameHash == id))
            {
                if (Get(id) != value) state.normalizedTime = 0f;
                values[id] = value;
            }
            else Debug.LogWarning($"Parameter '{id}' does not exist.");
        }

        public bool GetBool(int id) => Get(id) != 0;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetBool(int id, bool value) => Set(id, value ? 1 : 0);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public float GetFloat(int id) => Get(id);
        public void SetFloat(int id, float value) => Set(id, value);
        public int GetInteger(int id) => (int)Get(id);
        public void SetInteger(int id, int value) => Set(id, value);
        /// <summary>
        /// A trigger stays set here until ResetTrigger clears it, whereas Unity clears it once a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(int id) => Set(id, 1);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => Set(id, 0);
    }
}

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public partial class Animator
    {
        /// <summary>
        /// Length stays 1 here, where Unity gives the state's duration in seconds.
        /// </summary>
        private AnimatorStateInfo state = new() { length = 1f };

        public bool keepAnimatorStateOnDisable { get; set; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;
        /// <summary>
        /// Always false here; Unity reports real transitions.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            state.shortNameHash = stateNameHash;
            state.normalizedTime = normalizedTime;
        }

        /// Advances the current state by deltaTime.
        public void Update(float deltaTime) => state.normalizedTime += state.length > 0 ? deltaTime / state.length : 1f;

        /// <summary>
        /// The host sends this along with the scripts' Update calls, in the order components were
        /// created, whereas Unity evaluates animators after all Update calls.
        /// </summary>
        private void Update() => Update(Time.deltaTime);
    }
}
