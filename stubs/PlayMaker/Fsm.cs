// Stand-in for PlayMaker's state machine runtime (HutongGames.PlayMaker Fsm, FsmState, FsmStateAction): written from the game's calls and the documented behaviour, not the plug-in's code.
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        const int MaxLoops = 1000;
        int version, depth;

        public string Name { get; set; } = "FSM";
        public PlayMakerFSM Owner { get; set; }
        public GameObject GameObject => Owner == null ? null : Owner.gameObject;
        public FsmVariables Variables { get; set; } = new FsmVariables();
        public FsmState[] States { get; set; } = new FsmState[0];
        public string StartState { get; set; }
        [field: NonSerialized]
        public FsmState ActiveState { get; private set; }
        [field: NonSerialized]
        public FsmState PreviousActiveState { get; private set; }
        public string ActiveStateName => ActiveState == null ? "" : ActiveState.Name;
        [field: NonSerialized]
        public bool Initialized { get; private set; }
        [field: NonSerialized]
        public bool Started { get; private set; }
        public bool HandleFixedUpdate { get; set; }
        public bool HandleTriggerEnter { get; set; }
        public bool HandleTriggerStay { get; set; }
        public bool HandleTriggerExit { get; set; }

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var state = new FsmState { Name = name, Fsm = this, Actions = actions };
            States = [.. States, state];
            StartState ??= name;
            if (Initialized)
                Bind(state);
            return state;
        }

        public FsmState GetState(string name) => Array.Find(States, s => s.Name == name);

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
                return GameObject;
            return ownerDefault.GameObject == null ? null : ownerDefault.GameObject.Value;
        }

        // Awake: binds every action and fills unset public variable fields, as the plug-in's serialized data would have them.
        public void Init()
        {
            if (Initialized)
                return;
            Initialized = true;
            foreach (var state in States)
                Bind(state);
        }

        void Bind(FsmState state)
        {
            state.Fsm = this;
            var actions = state.Actions;
            for (int i = 0; i < actions.Length; i++)
            {
                var action = actions[i];
                // Instantiate copies the machine but not the actions (not engine-serialized here): take own copies.
                if (action.Fsm != null && action.Fsm != this)
                    actions[i] = action = action.CopyFor(this);
                action.Fsm = this;
                action.State = state;
                foreach (var f in action.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (typeof(NamedVariable).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(action) == null)
                        f.SetValue(action, Activator.CreateInstance(f.FieldType));
                action.Awake();
            }
        }

        public void Start()
        {
            if (Started)
                return;
            Init();
            Started = true;
            var state = GetState(StartState) ?? (States.Length > 0 ? States[0] : null);
            if (state != null)
                EnterState(state);
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
                Event(fsmEvent.Name);
        }

        // An event sent after Awake but before Start (e.g. from OnLevelWasLoaded) starts the machine first.
        public void Event(string eventName)
        {
            if (!Started && Initialized)
                Start();
            // Only the active state's own transitions are searched. PlayMaker also has global
            // transitions that fire from any state, and this stub has none.
            var transition = ActiveState == null ? null : Array.Find(ActiveState.Transitions, t => t.EventName == eventName);
            var to = transition == null ? null : GetState(transition.ToState);
            if (to != null)
                SwitchState(to);
        }

        void SwitchState(FsmState to)
        {
            if (depth >= MaxLoops)
            {
                Debug.LogError(Name + " : loop count exceeded entering " + to.Name);
                return;
            }
            depth++;
            var from = ActiveState;
            ActiveState = null;
            version++;
            foreach (var action in from.Actions)
            {
                if (!action.Entered)
                    continue;
                action.Entered = false;
                action.Active = false;
                action.OnExit();
            }
            PreviousActiveState = from;
            EnterState(to);
            depth--;
        }

        void EnterState(FsmState state)
        {
            int v = ++version;
            ActiveState = state;
            foreach (var action in state.Actions)
            {
                action.Finished = false;
                action.Active = true;
                action.Entered = false;
            }
            foreach (var action in state.Actions)
            {
                if (v != version)
                    return;
                action.Entered = true;
                action.OnEnter();
            }
            if (v == version)
                CheckFinished(state);
        }

        void CheckFinished(FsmState state)
        {
            if (Array.TrueForAll(state.Actions, a => a.Finished))
                Event(FsmEvent.FINISHED);
        }

        void Run(Action<FsmStateAction> call)
        {
            var state = ActiveState;
            if (state == null)
                return;
            int v = version;
            foreach (var action in state.Actions)
            {
                if (v != version)
                    return;
                if (action.Active)
                    call(action);
            }
            if (v == version)
                CheckFinished(state);
        }

        public void Update() => Run(a => a.OnUpdate());
        public void LateUpdate() => Run(a => a.OnLateUpdate());

        public void FixedUpdate()
        {
            if (HandleFixedUpdate)
                Run(a => a.OnFixedUpdate());
        }

        /// <summary>
        /// In this stub only the actions hear triggers. PlayMaker's component also sends its
        /// TRIGGER ENTER, TRIGGER STAY and TRIGGER EXIT system events to the machine, and none of
        /// these are sent here.
        /// </summary>
        public void OnTriggerEnter(Collider other)
        {
            if (HandleTriggerEnter)
                Run(a => a.DoTriggerEnter(other));
        }

        public void OnTriggerStay(Collider other)
        {
            if (HandleTriggerStay)
                Run(a => a.DoTriggerStay(other));
        }

        public void OnTriggerExit(Collider other)
        {
            if (HandleTriggerExit)
                Run(a => a.DoTriggerExit(other));
        }
    }

    [Serializable]
    public class FsmTransition
    {
        public FsmEvent FsmEvent { get; set; }
        public string ToState { get; set; }
        public string EventName => FsmEvent == null ? "" : FsmEvent.Name;
    }

    [Serializable]
    public class FsmState
    {
        public string Name { get; set; }
        public Fsm Fsm { get; set; }
        public FsmStateAction[] Actions { get; set; } = new FsmStateAction[0];
        public FsmTransition[] Transitions { get; set; } = new FsmTransition[0];

        public FsmState AddTransition(string eventName, string toState)
        {
            Transitions = [.. Transitions, new FsmTransition { FsmEvent = FsmEvent.GetFsmEvent(eventName), ToState = toState }];
            return this;
        }
    }

    [Serializable]
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public GameObject Owner => Fsm == null ? null : Fsm.GameObject;
        public FsmState State { get; set; }
        [field: NonSerialized]
        public bool Active { get; set; }
        [field: NonSerialized]
        public bool Finished { get; set; }
        // Set while OnEnter has run in the current visit of the state; OnExit goes to these (finished ones too).
        [field: NonSerialized]
        public bool Entered { get; set; }

        internal FsmStateAction CopyFor(Fsm fsm)
        {
            var copy = (FsmStateAction)MemberwiseClone();
            copy.Active = copy.Finished = copy.Entered = false;
            foreach (var f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.GetValue(this) is NamedVariable v)
                    f.SetValue(copy, v.UsesVariable ? fsm.Variables.FindLike(v) ?? v : v.Copy());
            return copy;
        }

        public void Finish()
        {
            Active = false;
            Finished = true;
        }

        /// <summary>
        /// This stub never calls Reset. PlayMaker calls it when an action is added or reset in the
        /// editor, to fill in the action's default field values.
        /// </summary>
        public virtual void Reset() { }
        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnExit() { }
        public virtual void DoTriggerEnter(Collider other) { }
        public virtual void DoTriggerStay(Collider other) { }
        public virtual void DoTriggerExit(Collider other) { }
        public virtual string ErrorCheck() => "";

        string Prefix => (Fsm == null ? "" : Fsm.Name) + " : " + (State == null ? "" : State.Name) + " : " + GetType().Name + " : ";
        public void LogWarning(string text) => Debug.LogWarning(Prefix + text);
        public void LogError(string text) => Debug.LogError(Prefix + text);
    }

    public static class ActionHelpers
    {
        public static PlayMakerFSM GetGameObjectFsm(GameObject go, string fsmName)
        {
            foreach (var fsm in go.GetComponents<PlayMakerFSM>())
                if (string.IsNullOrEmpty(fsmName) || fsm.FsmName == fsmName)
                    return fsm;
            return null;
        }
    }
}
