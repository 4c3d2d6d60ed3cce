// Stand-in for the Unity engine: the animator (parameters, states and their state machine behaviours) and animation clips.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip; the host sets its name and length.</summary>
    public class AnimationClip : Object
    {
        public float length;
    }

    /// <summary>The controller asset; the host sets its clips.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>What the animator tells about its current state.</summary>
    public struct AnimatorStateInfo
    {
        readonly int shortHash;
        readonly int fullHash;

        internal AnimatorStateInfo(string stateName)
        {
            shortHash = Animator.StringToHash(stateName);
            fullHash = Animator.StringToHash("Base Layer." + stateName);
        }

        /// <summary>True for the state's own name or its "Base Layer." path.</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortHash || hash == fullHash;
        }
    }

    /// <summary>Hooks the host attaches to a state with Animator.AddStateBehaviour.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Keeps its parameters and one current state (layer 0). The host or the scripts change the state
    /// with Play, which calls OnStateExit on the behaviours of the state left and OnStateEnter on those
    /// of the state entered; the only transitions are the host's integer ones (AddTransition). A
    /// trigger stays set until it is reset.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>Stand-in entry point: the state entered on the first Play or state query.</summary>
        public string defaultState = "";

        Dictionary<int, int> integers = new Dictionary<int, int>();
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, bool> triggers = new Dictionary<int, bool>();
        Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        List<(int parameter, int value, string state)> transitions = new List<(int, int, string)>();
        string currentState;

        /// <summary>A stable hash of the name (32-bit FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash ^= c;
                    hash *= 16777619;
                }
                return (int)hash;
            }
        }

        /// <summary>Plays the state of a transition whose integer parameter takes this value.</summary>
        public void SetInteger(string name, int value)
        {
            int id = StringToHash(name);
            integers[id] = value;
            foreach (var t in transitions)
                if (t.parameter == id && t.value == value) Play(t.state);
        }
        public int GetInteger(string name) { return integers.TryGetValue(StringToHash(name), out int value) ? value : 0; }
        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(StringToHash(name), out float value) ? value : 0f; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { triggers[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers[id] = false; }

        /// <summary>Stand-in entry point: whether the trigger is set.</summary>
        public bool IsTriggerSet(string name) { return triggers.TryGetValue(StringToHash(name), out bool set) && set; }

        /// <summary>Stand-in entry point: the name of the current state (the default state before any).</summary>
        public string currentStateName { get { return currentState ?? defaultState; } }

        /// <summary>
        /// Stand-in entry point: what a controller's transition holds; the state is entered when the
        /// integer parameter is set to the value.
        /// </summary>
        public void AddTransition(string parameter, int value, string stateName) { transitions.Add((StringToHash(parameter), value, stateName)); }

        /// <summary>Stand-in entry point: attaches a behaviour to the state of that name.</summary>
        public void AddStateBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            if (!stateBehaviours.TryGetValue(stateName, out List<StateMachineBehaviour> list))
                stateBehaviours[stateName] = list = new List<StateMachineBehaviour>();
            list.Add(behaviour);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnterDefaultState();
            return new AnimatorStateInfo(currentState ?? "");
        }

        /// <summary>Moves to the state at once; playing the current state again changes nothing.</summary>
        public void Play(string stateName)
        {
            EnterDefaultState();
            if (stateName == currentState) return;
            string left = currentState;
            currentState = stateName;
            if (left != null)
                foreach (StateMachineBehaviour b in BehavioursOf(left))
                    b.OnStateExit(this, new AnimatorStateInfo(left), 0);
            foreach (StateMachineBehaviour b in BehavioursOf(stateName))
                b.OnStateEnter(this, new AnimatorStateInfo(stateName), 0);
        }

        void EnterDefaultState()
        {
            if (currentState != null || string.IsNullOrEmpty(defaultState)) return;
            currentState = defaultState;
            foreach (StateMachineBehaviour b in BehavioursOf(defaultState))
                b.OnStateEnter(this, new AnimatorStateInfo(defaultState), 0);
        }

        List<StateMachineBehaviour> BehavioursOf(string stateName)
        {
            return stateBehaviours.TryGetValue(stateName, out List<StateMachineBehaviour> list)
                ? new List<StateMachineBehaviour>(list) : new List<StateMachineBehaviour>();
        }
    }
}
