/*
 * Provides a hierarchical state machine base class and the single event queue that drives every
 * machine. A subclass builds its states in CreateStates and then wires signals and transitions in
 * the Register hooks. It registers with HSMQueue.Instance, and Start puts each machine into the
 * state returned by StartStateMachine. Queued events are checked against all registered machines
 * and then handed, on a separate thread per event, to every machine whose states know the signal;
 * a timer also sends SIGNAL_QUERY periodically. A state change must match a transition on the
 * current state or one of its ancestors, and it fires exit and enter signals for the states that
 * leave or join the ancestor chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading;

namespace Pelmemex.Core.Utilities
{
    [Export]
    public abstract class HierarchicalStateMachine
    {
        /// <summary>
        /// Every CreateState call replaces this collection with a new one, so a caller holding an
        /// earlier reference keeps seeing the older set of states.
        /// </summary>
        public ReadOnlyCollection<HSMState> States { get; private set; } = new ReadOnlyCollection<HSMState>(new List<HSMState>());

        protected abstract void CreateStates();
        protected abstract HSMState StartStateMachine();

        /// <summary>
        /// Field initializers run before the constructor body, so these signals already exist when
        /// CreateStates and the Register hooks use them. Each machine instance has its own signal
        /// objects.
        /// </summary>
        public HSMSignal SIGNAL_ENTER_STATE = new HSMSignal("SIGNAL_ENTER_STATE");
        public HSMSignal SIGNAL_EXIT_STATE = new HSMSignal("SIGNAL_EXIT_STATE");

        public HSMSignal SIGNAL_QUERY = new HSMSignal("SIGNAL_QUERY");

        /// <summary>
        /// The abstract and virtual hooks are called from the base constructor. Subclass overrides
        /// therefore run before the subclass constructor body and cannot rely on anything that body
        /// sets.
        /// </summary>
        public HierarchicalStateMachine()
        {
            CreateStates();
            Register();

            RegisterSignals();
            RegisterTransitions();
        }

        public string Name
        {
            get { return GetType().Name; }
        }

        protected virtual void Register() {}
        protected virtual void RegisterSignals() {}
        protected virtual void RegisterTransitions() {}

        public HSMState CurrentState { get; private set; }
        public event HSMStateChanged OnChangedState;

        /// <summary>
        /// Returns the first state with that exact name, or null if none matches.
        /// </summary>
        protected HSMState GetState(string name)
        {
            return States.Where(s => s.Name == name).FirstOrDefault();
        }

        protected HSMState CreateState(string name, HSMState parentState)
        {
            return CreateState(name, null, parentState);
        }
        /// <summary>
        /// Giving a parent also adds the new state to that parent's ChildrenStates, through the
        /// HSMState constructor.
        /// </summary>
        protected HSMState CreateState(string name, HSMEventHandler handler = null, HSMState parentState = null)
        {
            var state = new HSMState(name, handler, parentState);
            var newStates = new List<HSMState>();
            newStates.AddRange(States);
            newStates.Add(state);
            States = new ReadOnlyCollection<HSMState>(newStates);

            return state;
        }

        /// <summary>
        /// Looks at all states of the machine, not only the current chain, so a machine receives an
        /// event even while it sits in a state that ignores the signal.
        /// </summary>
        internal bool SupportsSignal(HSMSignal targetSignal)
        {
            var found = false;

            foreach (var state in States)
            {
                if (state.HasSignal(targetSignal))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        internal HSMState InternalStartStateMachine()
        {
            return StartStateMachine();
        }

        protected void ChangeState(HSMSignal signal, HSMState newState)
        {
            InternalChangeState(signal, newState);
        }

        /// <summary>
        /// The check runs before anything changes, so a rejected change throws with the state
        /// untouched. CurrentState is updated before any exit or enter handler runs. Both chains
        /// are ordered root first, so exits run from outer to inner. For example, going from A.B.C
        /// to A.D exits B and then C, enters D, and leaves A untouched.
        /// </summary>
        internal void InternalChangeState(HSMSignal signal, HSMState newState) 
        {
            CheckChangeState(signal, newState);

            var previousState = CurrentState;
            var previousStates = previousState != null ? previousState.GetStatesList() : new List<HSMState>();

            CurrentState = newState;

            var currentStates = CurrentState.GetStatesList();

            foreach (var prvState in previousStates)
            {
                var exited = true;
                foreach (var currState in currentStates)
                {
                    if (prvState == currState)
                        exited = false;
                }

                if (exited)
                {
                    // Exit events carry the state being left (the old leaf) as their parameter.
                    // For each state the order is signal entries, then transitions, then the
                    // state's own Handler.
                    var eventObject = new HSMEvent(SIGNAL_EXIT_STATE, previousState);
                    HandleSignal(eventObject, prvState);
                    HandleTransition(eventObject, prvState);
                    prvState.Handler?.Invoke(eventObject);
                }
            }

            foreach (var currState in currentStates)
            {
                var entered = true;
                foreach (var prvState in previousStates)
                {
                    if (prvState == currState)
                        entered = false;
                }

                if (entered)
                {
                    // Enter events carry the new leaf state. A transition registered on
                    // SIGNAL_ENTER_STATE changes state again from inside this loop, and that
                    // nested change is checked against the already updated CurrentState.
                    var eventObject = new HSMEvent(SIGNAL_ENTER_STATE, newState);
                    HandleSignal(eventObject, currState);
                    HandleTransition(eventObject, currState);
                    currState.Handler?.Invoke(eventObject);
                }
            }

            // Fires once, after all exit and enter work for this change, with the previous state
            // (null on the first start) and the new state.
            OnChangedState?.Invoke(previousState, CurrentState);
        }

        /// <summary>
        /// Any change is accepted while CurrentState is null, which is the case when Start enters
        /// the first state. Otherwise the exact pair of signal and target must be registered as a
        /// transition somewhere in the current chain, or HSMStateChangeException is thrown.
        /// </summary>
        private void CheckChangeState(HSMSignal signal, HSMState newState)
        {
            bool found = false;
            if (CurrentState != null)
            {
                foreach (var state in CurrentState.GetStatesList())
                {
                    foreach (var transition in state.Transitions)
                    {
                        if (transition.Signal == signal && transition.ToState == newState)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                        break;
                }

                if (!found)
                {
                    throw new HSMStateChangeException(signal, CurrentState, newState);
                }
            }
        }

        public event EventHandler<UnhandledSignalEventArgs> UnhandledEvent;

        /// <summary>
        /// Needs a current state, so it only works after Start. It walks the chain that was current
        /// when the event arrived, from root to leaf, and each state gets its Handler, its signal
        /// entries and its transitions. If a transition changes state part way through, the rest of
        /// the old chain is still visited.
        /// </summary>
        internal void HandleEvent(HSMEvent eventObject)
        {
            bool eventHandled = false;
            foreach (var state in CurrentState.GetStatesList())
            {
                if (state.Handler != null)
                {
                    if (state.Handler(eventObject))
                        eventHandled = true;
                }

                if (HandleSignal(eventObject, state))
                    eventHandled = true;

                if (HandleTransition(eventObject, state))
                    eventHandled = true;

                if (eventHandled)
                    eventObject.HandleBy.Add(state);
            }

            // SIGNAL_QUERY is exempt, so the periodic query produces no unhandled reports or log
            // lines when no state reacts to it.
            if (!eventHandled && eventObject.Siqnal != SIGNAL_QUERY)
            {
                UnhandledEvent?.Invoke(this, new UnhandledSignalEventArgs(eventObject.Siqnal, CurrentState));

                Logging.Log(CurrentState.FullName + " doesn't handle the signal " + eventObject.Siqnal.Name);
            }
        }

        /// <summary>
        /// Every matching entry whose condition passes runs, not only the first one. An entry
        /// without a RunHandler never counts as handling the event.
        /// </summary>
        static bool HandleSignal(HSMEvent eventObject, HSMState state)
        {
            var eventHandled = false;
            foreach (var stateSignal in state.Signals)
            {
                if (stateSignal.Signal == eventObject.Siqnal)
                {
                    if (stateSignal.ConditionHandler == null || stateSignal.ConditionHandler(eventObject))
                    {
                        if (stateSignal.RunHandler != null)
                        {
                            stateSignal.RunHandler(eventObject);
                            eventHandled = true;
                        }
                    }
                }
            }

            return eventHandled;
        }

        /// <summary>
        /// A transition fires only if it has a RunHandler, which is why RunTransition supplies an
        /// empty one. The order is Run, then the validated ChangeState (with its exit and enter
        /// handlers), then PostTransition. If several transitions match, each of them fires in
        /// registration order.
        /// </summary>
        bool HandleTransition(HSMEvent eventObject, HSMState state)
        {
            var eventHandled = false;
            foreach (var transition in state.Transitions)
            {
                if (transition.Signal == eventObject.Siqnal && transition.RunHandler != null)
                {
                    if (transition.ConditionHandler == null || (transition.ConditionHandler != null && transition.ConditionHandler(eventObject)))
                    {
                        transition.RunHandler(eventObject);

                        ChangeState(eventObject.Siqnal, transition.ToState);

                        transition.PostTransitionHandler?.Invoke(eventObject);

                        eventHandled = true;
                    }
                }
            }

            return eventHandled;
        }

        #region Signaling Essentials

        /// <summary>
        /// Set only by HSMQueue.RegisterHSM. Calling QueueEvent before registration throws a
        /// NullReferenceException.
        /// </summary>
        internal HSMQueue Queue { get; set; }

        protected bool QueueEvent(HSMEvent eventObject)
        {
            return Queue.QueueEvent(eventObject);
        }

        protected bool QueueEvent(HSMSignal eventSignal)
        {
            return Queue.QueueEvent(eventSignal);
        }

        #endregion
    }

    public class UnhandledSignalEventArgs : EventArgs
    {
        public HSMState CurrentState { get; private set; }

        public HSMSignal Signal { get; private set; }

        public UnhandledSignalEventArgs(HSMSignal signal, HSMState currentstate)
        {
            CurrentState = currentstate;
            Signal = signal;
        }
    }

    public class HSMStateChangeException : Exception
    {
        public HSMSignal Signal { get; private set; }
        public HSMState FromState { get; private set; }
        public HSMState ToState { get; private set; }

        /// <summary>
        /// The signal name comes first and then the two states. For example, signal "GO" from
        /// "Idle" to "Busy" gives "Invalid State Change: GO ( Idle -&gt; Busy )".
        /// </summary>
        public HSMStateChangeException(HSMSignal signal, HSMState fromState, HSMState toState)
            : base(string.Format("Invalid State Change: {2} ( {0} -> {1} )", fromState.Name, toState.Name, signal.Name))
        {
            Signal = signal;
            FromState = fromState;
            ToState = toState;
        }
    }

    #region Utility classes

    /// <summary>
    /// The single shared queue behind Instance. The private constructor prevents creating another
    /// one, so every registered machine sees every queued signal.
    /// </summary>
    public class HSMQueue
    {
        public static HSMQueue Instance { get; private set; } = new HSMQueue();

        /// <summary>
        /// Zero turns the periodic SIGNAL_QUERY off. Because the loop sleeps 100 ms per pass and
        /// compares with "greater than", a value of 1 sends a query roughly every 1.1 seconds.
        /// </summary>
        public int QuerySpeedSeconds { get; set; } = 1;
        bool isRunning = false;
        readonly ConcurrentQueue<HSMEvent> queue = new ConcurrentQueue<HSMEvent>();
        readonly List<HierarchicalStateMachine> stateMachines = new List<HierarchicalStateMachine>();

        HSMQueue() {}

        public ReadOnlyCollection<HierarchicalStateMachine> GetStateMachines()
        {
            return stateMachines.AsReadOnly();
        }

        public void RegisterHSM(HierarchicalStateMachine stateMachine)
        {
            stateMachine.Queue = this;
            stateMachines.Add(stateMachine);
        }

        public bool QueueEvent(HSMSignal signal)
        {
            var @event = new HSMEvent(signal);

            CheckForValidSignals(@event.Siqnal);

            queue.Enqueue(@event);
            return true;
        }

        public bool QueueEvent(HSMEvent eventObject)
        {
            CheckForValidSignals(eventObject.Siqnal);

            queue.Enqueue(eventObject);
            return true;
        }

        /// <summary>
        /// Throws an informational ErrorCodeException when no state of any registered machine lists
        /// the signal, either as a signal entry or as a transition. The break only leaves the inner
        /// loop, so every machine's name and current state are still collected for the message.
        /// That message reads CurrentState.Name, so machines must have been started before events
        /// are queued.
        /// </summary>
        void CheckForValidSignals(HSMSignal requestedSignal)
        {
            var currentStates = new StringBuilder();

            bool found = false;
            foreach (var stateMachine in stateMachines)
            {
                foreach (var state in stateMachine.States)
                {
                    if (state.HasSignal(requestedSignal))
                    {
                        found = true;
                        break;
                    }
                }

                currentStates.Append($"{stateMachine.Name}->{stateMachine.CurrentState.Name}, ");
            }

            if (!found)
                throw new ErrorCodeException(() => "Could not find signal registered in state machines.", 
                    $"Signal: \"{requestedSignal.Name}\" States: \"{currentStates.ToString()}\"", 
                    ErrorCodeCategory.INFORMATIONAL);
        }

        /// <summary>
        /// A second call while running does nothing.
        /// </summary>
        public void Start()
        {
            if (isRunning)
                return;

            isRunning = true;

            // Put state machines in their first state
            foreach (var sm in stateMachines)
            {
                // Each machine's first state is entered with no transition check, because
                // CurrentState is still null, and every state from the root down to that state
                // receives SIGNAL_ENTER_STATE.
                var firstState = sm.InternalStartStateMachine();
                sm.InternalChangeState(sm.SIGNAL_ENTER_STATE, firstState);
            }

            // The background loop takes at most one event per 100 ms pass. Each event is handed to
            // its own SafeThread so a slow handler does not hold up the loop. Each machine is locked
            // while it handles an event, so one machine handles one event or query at a time.
            new SafeThread(() =>
                {
                    var queryTimer = DateTime.UtcNow;
                    while (isRunning)
                    {
                        if (queue.TryDequeue(out var eventObject))
                        {
                            new SafeThread(() =>
                            {
                                foreach (var stateMachine in stateMachines)
                                {
                                    // Only machines that know the signal receive the event. An
                                    // exception is logged and the remaining machines still get the
                                    // event.
                                    if (stateMachine.SupportsSignal(eventObject.Siqnal))
                                    {
                                        try
                                        {
                                            lock (stateMachine)
                                                stateMachine.HandleEvent(eventObject);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logging.Log(ex, LoggerCategory.Information);
                                        }
                                    }
                                }
                            }).Start();
                        }

                        Thread.Sleep(100);

                        if (QuerySpeedSeconds != 0)
                        {
                            if ((DateTime.UtcNow - queryTimer).TotalSeconds > QuerySpeedSeconds)
                            {
                                foreach (var stateMachine in stateMachines)
                                {
                                    // Queries run on the loop thread itself, with a fresh event
                                    // per machine, so a slow query delays the next dequeue.
                                    var querySignalEvent = new HSMEvent(stateMachine.SIGNAL_QUERY);

                                    try
                                    {
                                        lock (stateMachine)
                                            stateMachine.HandleEvent(querySignalEvent);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logging.Log(ex, LoggerCategory.Information);
                                    }
                                }

                                queryTimer = DateTime.UtcNow;
                            }
                        }
                    }
                }).Start();
        }

        /// <summary>
        /// The loop finishes its current pass and exits. Events already handed to threads still
        /// run, and anything still queued stays in the queue.
        /// </summary>
        public void Stop()
        {
            isRunning = false;
        }
    }

    public class HSMState
    {
        public ReadOnlyCollection<HSMState> ChildrenStates { get; private set; } = new List<HSMState>().AsReadOnly();

        public ReadOnlyCollection<HSMStateSignal> Signals { get; private set; } = new List<HSMStateSignal>().AsReadOnly();
        public ReadOnlyCollection<HSMStateTransition> Transitions { get; private set; } = new List<HSMStateTransition>().AsReadOnly();

        /// <summary>
        /// Registers itself with the parent right away, so the parent's child list is complete as
        /// soon as the constructor returns.
        /// </summary>
        internal HSMState(string name, HSMEventHandler handler, HSMState parentState)
        {
            ParentState = parentState;
            if (parentState != null)
                parentState.AddChild(this);

            Name = name;
            Handler = handler;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The names along the chain from root to this state, joined with dots. For example, Run
        /// under Root gives "Root.Run" once the trailing dot is removed.
        /// </summary>
        public string FullName
        {
            get
            {
                StringBuilder fullName = new StringBuilder();
                foreach (var state in GetStatesList())
                {
                    fullName.Append(state.Name);
                    fullName.Append(".");
                }

                fullName.Remove(fullName.Length - 1, 1);

                return fullName.ToString();
            }
        }

        void AddChild(HSMState childState)
        {
            var newChildrenStates = new List<HSMState>(ChildrenStates);
            newChildrenStates.Add(childState);
            ChildrenStates = newChildrenStates.AsReadOnly();
        }

        /// <summary>
        /// Checks only this state's own signal entries and transitions, not those of its parents.
        /// </summary>
        public bool HasSignal(HSMSignal signal)
        {
            var found = false;
            foreach (var stateSignal in Signals)
            {
                if (stateSignal.Signal == signal)
                {
                    found = true;
                }
            }

            foreach (var stateTransition in Transitions)
            {
                if (stateTransition.Signal == signal)
                {
                    found = true;
                }
            }

            return found;
        }

        /// <summary>
        /// Returns the new entry so the caller can chain Condition and Run onto it. Registering the
        /// same signal twice adds two entries, and both run.
        /// </summary>
        public HSMStateSignal RegisterSiqnal(HSMSignal signal)
        {
            var stateSignal = new HSMStateSignal(this, signal);

            var signals = new List<HSMStateSignal>();
            signals.AddRange(Signals);
            signals.Add(stateSignal);
            Signals = signals.AsReadOnly();

            return stateSignal;
        }

        /// <summary>
        /// The empty run handler makes HandleTransition treat the transition as live, since
        /// transitions without a RunHandler are skipped.
        /// </summary>
        public HSMStateTransition RunTransition(HSMSignal signal, HSMState toState, string description = null)
        {
            return RegisterTransition(signal, toState, description).Run(e =>
                {

                });
        }

        public HSMStateTransition RegisterTransition(HSMSignal signal, HSMState toState, string description = null)
        {
            var stateTransition = new HSMStateTransition(signal, this, toState, description);

            var stateTransitions = new List<HSMStateTransition>();
            stateTransitions.AddRange(Transitions);
            stateTransitions.Add(stateTransition);
            Transitions = new ReadOnlyCollection<HSMStateTransition>(stateTransitions);

            return stateTransition;
        }

        public HSMState ParentState { get; private set; }

        public HSMEventHandler Handler { get; private set; }

        /// <summary>
        /// Walks the parent links and then reverses the list, so the root comes first and this
        /// state comes last.
        /// </summary>
        internal List<HSMState> GetStatesList()
        {
            var statesList = new List<HSMState>();
            statesList.Add(this);
            var state = this;
            while (state.ParentState != null)
            {
                statesList.Add(state.ParentState);
                state = state.ParentState;
            }

            statesList.Reverse();

            return statesList;
        }
    }

    public class HSMStateTransition
    {
        internal HSMStateTransition(HSMSignal signal, HSMState fromState, HSMState toState, string description)
        {
            Signal = signal;
            FromState = fromState;
            ToState = toState;
            Description = description;
        }

        public HSMSignal Signal { get; private set; }
        public HSMState FromState { get; private set; }
        public HSMState ToState { get; private set; }
        public string Description { get; private set; }

        public HSMEventHandler ConditionHandler { get; private set; }

        /// <summary>
        /// Condition, Run and PostTransition each replace any handler set before and return the
        /// same transition so calls can be chained.
        /// </summary>
        public HSMStateTransition Condition(HSMEventHandler handler)
        {
            ConditionHandler = handler;
            return this;
        }

        public HSMRunHandler RunHandler { get; private set; }

        public HSMStateTransition Run(HSMRunHandler handler)
        {
            RunHandler = handler;
            return this;
        }

        public HSMRunHandler PostTransitionHandler { get; private set; }

        public HSMStateTransition PostTransition(HSMRunHandler handler)
        {
            PostTransitionHandler = handler;
            return this;
        }
    }

    public class HSMStateSignal
    {
        internal HSMStateSignal(HSMState state, HSMSignal signal)
        {
            State = state;
            Signal = signal;
        }

        public HSMState State { get; private set; }
        public HSMSignal Signal { get; private set; }

        public HSMEventHandler ConditionHandler { get; private set; }

        /// <summary>
        /// Condition and Run replace any handler set before and return this entry so calls can be
        /// chained.
        /// </summary>
        public HSMStateSignal Condition(HSMEventHandler handler)
        {
            ConditionHandler = handler;
            return this;
        }

        public HSMRunHandler RunHandler { get; private set; }

        public HSMStateSignal Run(HSMRunHandler handler)
        {
            RunHandler = handler;
            return this;
        }
    }

    public class HSMEvent
    {
        /// <summary>
        /// Filled in by HandleEvent with the states visited after the event first counted as
        /// handled.
        /// </summary>
        public List<HSMState> HandleBy { get; private set; } = new List<HSMState>();

        /// <summary>
        /// With no extra arguments this constructor is chosen, so Parameter stays null. The exit
        /// and enter events pass a single state as their parameter.
        /// </summary>
        public HSMEvent(HSMSignal siqnal)
        {
            Siqnal = siqnal;
        }

        public HSMEvent(HSMSignal siqnal, params object[] parameter)
        {
            Siqnal = siqnal;
            Parameter = parameter;
        }

        public HSMSignal Siqnal { get; private set; }

        public object[] Parameter { get; private set; }

        public object Result { get; set; }

        public Exception Error { get; set; }
    }

    #endregion
}
