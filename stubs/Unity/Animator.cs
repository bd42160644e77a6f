// Stand-in for UnityEngine.Animator: no controller data. It holds one current state whose
// normalizedTime grows by deltaTime each frame (one second a loop); Play restarts it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public int fullPathHash;
    }

    public class Animator : Behaviour
    {
        AnimatorStateInfo _state;
        readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        readonly HashSet<string> _triggers = new HashSet<string>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void Play(string stateName, int layer, float normalizedTime) =>
            _state = new AnimatorStateInfo { fullPathHash = StringToHash(stateName), normalizedTime = normalizedTime };

        public void Play(int stateNameHash) => _state = new AnimatorStateInfo { fullPathHash = stateNameHash };

        public void SetInteger(string name, int value) => _integers[name] = value;
        /// <summary>
        /// Parameters and triggers are only stored here; unlike Unity, where a controller's
        /// transitions read them, they never change the current state.
        /// </summary>
        public void SetTrigger(string name) => _triggers.Add(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;

        void Update() => _state.normalizedTime += Time.deltaTime;
    }
}
