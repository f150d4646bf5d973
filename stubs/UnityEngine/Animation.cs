// Stand-in for the Unity engine's animation components (Animator, Animation): plain working form that keeps states and parameters; not Unity's code.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Animator without clips: remembers the state last entered and every parameter set.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();

        // Host side (not Unity API): what the tests read and set.
        /// <summary>Name of the state last entered (Play, CrossFade or a mapped trigger); null before any.</summary>
        public string CurrentState;
        /// <summary>Every trigger set, in order.</summary>
        public List<string> TriggerHistory = new List<string>();
        /// <summary>Every call made on this animator, e.g. "CrossFade idle", "SetBool Run True", "SetTrigger jump".</summary>
        public List<string> Calls = new List<string>();
        /// <summary>Host-set transitions: a trigger name mapped to the state it enters.</summary>
        public Dictionary<string, string> TriggerStates = new Dictionary<string, string>();

        /// <summary>Host side: attach a state machine behaviour to a state; its OnStateEnter runs when the state is entered.</summary>
        public void AddStateBehaviour(string state, StateMachineBehaviour behaviour)
        {
            List<StateMachineBehaviour> list;
            if (!stateBehaviours.TryGetValue(state, out list))
            {
                list = new List<StateMachineBehaviour>();
                stateBehaviours[state] = list;
            }
            list.Add(behaviour);
        }

        /// <summary>Host side: true when the trigger was set at least once.</summary>
        public bool WasTriggered(string name)
        {
            return TriggerHistory.Contains(name);
        }

        public static int StringToHash(string name)
        {
            // FNV-1a over the UTF-8 bytes: stable across runs.
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                hash ^= b;
                hash *= 16777619;
            }
            return unchecked((int)hash);
        }

        public void Play(string stateName)
        {
            Calls.Add("Play " + stateName);
            EnterState(stateName);
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            Calls.Add("CrossFade " + stateName);
            EnterState(stateName);
        }

        public void SetBool(string name, bool value)
        {
            Calls.Add("SetBool " + name + " " + value);
            bools[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            Calls.Add("SetFloat " + name + " " + value);
            floats[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            Calls.Add("SetInteger " + name + " " + value);
            ints[name] = value;
        }

        public void SetTrigger(string name)
        {
            Calls.Add("SetTrigger " + name);
            TriggerHistory.Add(name);
            string state;
            if (TriggerStates.TryGetValue(name, out state))
            {
                EnterState(state);
            }
        }

        public bool GetBool(string name)
        {
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }

        public float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }

        public int GetInteger(string name)
        {
            int v;
            return ints.TryGetValue(name, out v) ? v : 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(CurrentState);
        }

        void EnterState(string stateName)
        {
            CurrentState = stateName;
            List<StateMachineBehaviour> list;
            if (stateName == null || !stateBehaviours.TryGetValue(stateName, out list))
            {
                return;
            }
            AnimatorStateInfo info = new AnimatorStateInfo(stateName);
            foreach (StateMachineBehaviour b in list.ToArray())
            {
                try
                {
                    b.OnStateEnter(this, info, 0);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName)
        {
            this.stateName = stateName;
        }

        /// <summary>True for the state's name, with or without the "Base Layer." path.</summary>
        public bool IsName(string name)
        {
            if (stateName == null || name == null)
            {
                return false;
            }
            return name == stateName || name == "Base Layer." + stateName;
        }

        public int fullPathHash { get { return stateName == null ? 0 : Animator.StringToHash(stateName); } }

        public int shortNameHash { get { return stateName == null ? 0 : Animator.StringToHash(stateName); } }
    }

    /// <summary>Script attached to an animator state (the host attaches it with Animator.AddStateBehaviour).</summary>
    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>Legacy Animation component: records the clips played; states are made on first use.</summary>
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        // Host side (not Unity API).
        /// <summary>Name of the clip Play() plays (the default clip set in the inspector).</summary>
        public string DefaultClip = "";
        /// <summary>Names of the clips played, in order.</summary>
        public List<string> Played = new List<string>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    state = new AnimationState(name);
                    states[name] = state;
                }
                return state;
            }
        }

        // A copy made by Instantiate gets its own states with the same speed and time.
        internal override void ResetForCopy()
        {
            base.ResetForCopy();
            Dictionary<string, AnimationState> own = new Dictionary<string, AnimationState>();
            foreach (KeyValuePair<string, AnimationState> pair in states)
            {
                own[pair.Key] = new AnimationState(pair.Key) { speed = pair.Value.speed, time = pair.Value.time };
            }
            states = own;
        }

        public bool Play()
        {
            return Play(DefaultClip);
        }

        public bool Play(string animation)
        {
            Played.Add(animation);
            return true;
        }
    }

    public class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }
}
