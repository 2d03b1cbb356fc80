// Stand-in for the PlayMaker FSM runtime (HutongGames.PlayMaker): the state machine, states, events and actions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        public string Name { get; }
        public FsmEvent(string name) { Name = name; }
        public override string ToString() => Name;
    }

    public class FsmTransition
    {
        public FsmEvent FsmEvent { get; set; }
        public string ToState { get; set; }
        public string EventName => FsmEvent?.Name;
    }

    public class FsmState
    {
        public string Name { get; }
        public Fsm Fsm { get; }
        public FsmStateAction[] Actions { get; set; }
        public FsmTransition[] Transitions { get; private set; } = new FsmTransition[0];

        public FsmState(Fsm fsm, string name, FsmStateAction[] actions)
        {
            Fsm = fsm;
            Name = name;
            Actions = actions ?? new FsmStateAction[0];
        }

        public FsmState AddTransition(string eventName, string toState)
        {
            var list = new List<FsmTransition>(Transitions);
            list.Add(new FsmTransition { FsmEvent = new FsmEvent(eventName), ToState = toState });
            Transitions = list.ToArray();
            return this;
        }

        // Runs OnEnter in order, stopping as soon as an action changes the FSM's state.
        internal void Enter(int mark)
        {
            foreach (FsmStateAction action in Actions)
            {
                action.Init(this);
                action.Finished = false;
                action.Active = action.Enabled;
                action.Entered = false;
            }
            foreach (FsmStateAction action in Actions)
            {
                if (!action.Enabled) continue;
                action.Entered = true;
                action.OnEnter();
                if (Fsm.Switched(mark)) return;
            }
        }

        // OnExit goes to the actions whose OnEnter ran.
        internal void Exit()
        {
            foreach (FsmStateAction action in Actions)
            {
                if (!action.Entered) continue;
                action.Entered = false;
                action.Active = false;
                action.OnExit();
            }
        }
    }

    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";
        /// <summary>
        /// The limit is fixed in this stub. PlayMaker lets an FSM override its limit on state
        /// changes in a row.
        /// </summary>
        private const int MaxStateDepth = 1000;

        private readonly List<FsmState> states = new List<FsmState>();
        // Runtime state is not copied when the owner is instantiated.
        [NonSerialized] private List<KeyValuePair<NamedVariable, NamedVariable>> defaultValues;
        [NonSerialized] private bool initialized;
        [NonSerialized] private int switchCount;
        [NonSerialized] private int depth;

        public string Name { get; set; } = "FSM";
        public FsmVariables Variables { get; set; } = new FsmVariables();
        public string StartState { get; set; }
        [field: NonSerialized] public FsmState ActiveState { get; private set; }
        public string ActiveStateName => ActiveState?.Name;
        [field: NonSerialized] public bool Started { get; private set; }
        public bool HandleLateUpdate { get; set; }
        public bool HandleOnGUI { get; set; }
        public bool RestartOnEnable { get; set; } = true;
        public MonoBehaviour Owner { get; set; }
        public GameObject GameObject => Owner == null ? null : Owner.gameObject;

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var state = new FsmState(this, name, actions);
            states.Add(state);
            if (StartState == null) StartState = name;
            return state;
        }

        public FsmState GetState(string name) => states.Find(s => s.Name == name);

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject?.Value;
        }

        // Once per FSM: bind every action, then Preprocess, Awake and the editor's ErrorCheck (which
        // fills fields from sibling actions in some actions).
        private void Init()
        {
            if (initialized) return;
            initialized = true;
            foreach (FsmState state in states)
                foreach (FsmStateAction action in state.Actions)
                    action.Init(state);
            foreach (FsmState state in states)
                foreach (FsmStateAction action in state.Actions)
                {
                    action.OnPreprocess();
                    action.Awake();
                    // Running ErrorCheck when the FSM starts is this stub's own step. PlayMaker
                    // calls it from the editor's error checker, not at run time.
                    try
                    {
                        string error = action.ErrorCheck();
                        if (!string.IsNullOrEmpty(error)) Debug.LogWarning(state.Name + " : " + action.GetType().Name + " : " + error);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(state.Name + " : " + action.GetType().Name + " : ErrorCheck failed: " + e.Message);
                    }
                }
        }

        public void Start()
        {
            Init();
            Started = true;
            FsmState start = StartState == null ? null : GetState(StartState);
            if (start == null)
            {
                if (StartState != null) Debug.LogWarning(Name + ": no start state " + StartState);
                return;
            }
            SwitchState(start);
        }

        public void Stop()
        {
            FsmState current = ActiveState;
            if (current == null) return;
            switchCount++;
            ActiveState = null;
            current.Exit();
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Event(fsmEvent.Name);
        }

        public void Event(string eventName)
        {
            if (ActiveState == null || string.IsNullOrEmpty(eventName)) return;
            // Only the active state's transitions are searched. PlayMaker also checks the FSM's
            // global transitions, which this stub does not have.
            FsmTransition transition = Array.Find(ActiveState.Transitions, t => t.EventName == eventName);
            if (transition == null) return;
            FsmState target = GetState(transition.ToState);
            if (target == null)
            {
                Debug.LogWarning(Name + ": transition " + eventName + " to missing state " + transition.ToState);
                return;
            }
            SwitchState(target);
        }

        private void SwitchState(FsmState target)
        {
            if (depth >= MaxStateDepth)
            {
                Debug.LogError(Name + ": too many state changes in a row, stopped at " + target.Name);
                return;
            }
            depth++;
            try
            {
                FsmState previous = ActiveState;
                switchCount++;
                ActiveState = null;
                previous?.Exit();
                ActiveState = target;
                int mark = ++switchCount;
                target.Enter(mark);
                CheckFinished(target, mark);
            }
            finally { depth--; }
        }

        internal bool Switched(int mark) => switchCount != mark;

        // When every enabled action of the active state has finished, the state sends FINISHED.
        private void CheckFinished(FsmState state, int mark)
        {
            if (Switched(mark) || ActiveState != state) return;
            foreach (FsmStateAction action in state.Actions)
                if (action.Enabled && !action.Finished) return;
            Event(FinishedEvent);
        }

        private void RunActions(Action<FsmStateAction> step)
        {
            FsmState state = ActiveState;
            if (state == null) return;
            int mark = switchCount;
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Enabled || action.Finished) continue;
                step(action);
                if (Switched(mark)) return;
            }
            CheckFinished(state, mark);
        }

        public void Update() => RunActions(a => a.OnUpdate());
        public void LateUpdate() { if (HandleLateUpdate) RunActions(a => a.OnLateUpdate()); }
        /// <summary>
        /// Runs on every call in this stub. PlayMaker runs FixedUpdate actions only when the FSM's
        /// HandleFixedUpdate flag is set, the way LateUpdate here depends on HandleLateUpdate.
        /// </summary>
        public void FixedUpdate() => RunActions(a => a.OnFixedUpdate());

        public void OnGUI()
        {
            FsmState state = ActiveState;
            if (state == null) return;
            int mark = switchCount;
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Active) continue;
                action.OnGUI();
                if (Switched(mark)) return;
            }
        }

        public void SaveDefaultVariableValues()
        {
            defaultValues = new List<KeyValuePair<NamedVariable, NamedVariable>>();
            foreach (NamedVariable v in Variables.GetAllNamedVariables())
                defaultValues.Add(new KeyValuePair<NamedVariable, NamedVariable>(v, v.Clone()));
        }

        public void ResetVariableValues()
        {
            if (defaultValues == null) return;
            foreach (var pair in defaultValues)
                pair.Key.RawValue = pair.Value.RawValue;
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public GameObject Owner { get; set; }
        public FsmState State { get; set; }
        public bool Enabled { get; set; } = true;
        [field: NonSerialized] public bool Finished { get; set; }
        [field: NonSerialized] public bool Active { get; set; }
        [field: NonSerialized] internal bool Entered { get; set; }

        public virtual void Init(FsmState state)
        {
            State = state;
            Fsm = state.Fsm;
            Owner = Fsm.GameObject;
        }

        public void Finish()
        {
            Finished = true;
            Active = false;
        }

        public virtual void Reset() { }
        public virtual void OnPreprocess() { }
        public virtual void Awake() { }
        public virtual string ErrorCheck() => string.Empty;
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnGUI() { }
        public virtual void OnExit() { }
    }
}
