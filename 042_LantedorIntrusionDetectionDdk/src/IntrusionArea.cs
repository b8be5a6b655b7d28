using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.Sdk.Entities.Intrusion;
using Timer = System.Timers.Timer;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Abstract definition of an intrusion area.
    /// </summary>
    public abstract class IntrusionArea : IIntrusionArea
    {
        #region Private members
        /// <summary>
        /// Each set holds the ids of inputs already reported for the current alarm, bypass or
        /// trouble state. A repeated report from the same input then returns false instead of
        /// raising and queuing again. Unlike m_inputs, these sets are read and written without a
        /// lock.
        /// </summary>
        private readonly HashSet<string> m_alarmInputs = new HashSet<string>();
        private readonly HashSet<string> m_bypassedInputs = new HashSet<string>();
        /// <summary>
        /// Every accepted state or bypass change is added here after its event is raised, and
        /// readers drain it through Changes. Capability, duress, alarm-raised and arming-delay
        /// notifications are never queued.
        /// </summary>
        private readonly ConcurrentQueue<IChange> m_changes = new ConcurrentQueue<IChange>();
        /// <summary>
        /// Keyed by input UniqueId. Every access goes through a lock on this dictionary itself.
        /// </summary>
        private readonly Dictionary<string, IInput> m_inputs = new Dictionary<string, IInput>();
        private readonly HashSet<string> m_troubleInputs = new HashSet<string>();

        private BypassedState m_bypassedState;
        private IntrusionAreaState m_intrusionAreaState;
        /// <summary>
        /// Holds the bypass state in force before the latest accepted SetBypassedState call. It can
        /// equal the current state when On is reported again.
        /// </summary>
        private BypassedState m_lastBypassedState;
        private DateTime m_lastModifiedUtcTime;
        #endregion

        #region Internal fields
        /// <summary>
        /// The parent alarm panel physical identifier.
        /// </summary>
        internal string AlarmPanelIdentifier { get; set; }

        /// <summary>
        /// The context id used for logging purpose.
        /// </summary>
        internal Guid ContextId { get; set; }

        /// <summary>
        /// The last bypassed state.
        /// </summary>
        internal BypassedState LastBypassedState => m_lastBypassedState;
        #endregion

        #region Public fields
        /// <summary>
        /// Indicates whether the area contains bypassed inputs.
        /// </summary>
        public virtual bool AreaContainsBypassedInputs =>
            Inputs.Any(i => i.BypassedState == BypassedState.On);

        /// <summary>
        /// Gets the number of seconds left before the alarm panel will arm the area.
        /// </summary>
        public TimeSpan ArmingDelayAfterPostpone { get; private set; }

        /// <summary>
        /// Indicates whether the alarm panel automatically created this item.
        /// </summary>
        public bool AutomaticallyCreated { get; set; }

        /// <summary>
        /// The current bypass state according to what has been reported by the panel.
        /// </summary>
        public BypassedState BypassedState => m_bypassedState;

        /// <summary>
        /// The attribute of the actual intrusion area that defines the actions (capabilities) available on the respective intrusion area.
        /// </summary>
        public IntrusionAreaCapabilities Capabilities { get; set; }

        /// <summary>
        /// Returns a queue of the changes since the last retrieval.
        /// </summary>
        public ConcurrentQueue<IChange> Changes => m_changes;

        /// <summary>
        /// Indicates whether the intrusion area contains unbypassed active inputs.
        /// </summary>
        public virtual bool ContainsUnbypassedActiveInputs =>
            Inputs.Any(i => i.BypassedState == BypassedState.Off && i.InputState == InputState.Active);

        /// <summary>
        /// Indicates whether the intrusion area contains unbypassed active or trouble inputs.
        /// </summary>
        public bool ContainsUnbypassedActiveOrTroubleInputs => ContainsUnbypassedActiveInputs || ContainsUnbypassedTroubleInputs;

        /// <summary>
        /// Indicates whether the intrusion area contains unbypassed trouble inputs.
        /// </summary>
        public virtual bool ContainsUnbypassedTroubleInputs =>
            Inputs.Any(i => i.BypassedState == BypassedState.Off && i.InputState == InputState.Trouble);

        /// <inheritdoc />
        public Guid EntityGuid { get; set; }

        /// <summary>
        /// A list of linked inputs.
        /// </summary>
        public List<IInput> Inputs
        {
            get
            {
                // A new list is built under the lock, so callers can iterate it while inputs are
                // added or removed. The list holds the same IInput references as the dictionary.
                lock (m_inputs)
                {
                    return m_inputs.Select(input => input.Value).ToList();
                }
            }
        }

        /// <summary>
        /// The current state according to what has been reported by the panel.
        /// </summary>
        public IntrusionAreaState IntrusionAreaState => m_intrusionAreaState;

        /// <summary>
        /// Indicates whether the intrusion area is actually armed.
        /// </summary>
        public bool IsArmed { get; set; }

        /// <summary>
        /// Indicates whether the object is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Indicates whether the alarm panel will arm the intrusion area after the programmed arming delay.
        /// </summary>
        public bool IsMasterArmedAfterPostpone { get; private set; }

        /// <summary>
        /// The timestamp when the last modification was triggered.
        /// </summary>
        public DateTime LastModifiedUtcTime => m_lastModifiedUtcTime;

        /// <inheritdoc />
        public string Name { get; set; }

        /// <summary>
        /// If arming is delayed, the time at which it will occur.
        /// </summary>
        public DateTime NextArmingUtcTime { get; private set; }

        /// <summary>
        /// The previous state according to what has been reported by the panel.
        /// </summary>
        public IntrusionAreaState PreviousIntrusionAreaState { get; private set; }

        /// <inheritdoc />
        public string UniqueId { get; set; }
        #endregion

        #region Public events
        /// <summary>
        /// Notifies of a change in the area.
        /// </summary>
        public event EventHandler<IntrusionAreaChangedEventArgs> AlarmCanceled;

        /// <summary>
        /// Signals an alarm has been raised into an intrusion area.
        /// </summary>
        public event EventHandler<IntrusionAreaAlarmRaisedEventArgs> AlarmRaised;

        /// <summary>
        /// Notifies of a change in the area's bypass state.
        /// </summary>
        public event EventHandler<IntrusionAreaBypassStateUpdatedEventArgs> BypassStateUpdated;

        /// <summary>
        /// Notifies of a change in the area's capabilities.
        /// </summary>
        public event EventHandler<IntrusionAreaChangedEventArgs> CapabilitiesChanged;

        /// <summary>
        /// Fires when a duress action is performed on the area.
        /// </summary>
        public event EventHandler<IntrusionAreaChangedEventArgs> Duress;

        /// <summary>
        /// Notifies that the area has been updated.
        /// </summary>
        public event EventHandler IntrusionAreaUpdated;

        /// <summary>
        /// Notifies of a change in the area's state.
        /// </summary>
        public event EventHandler<IntrusionAreaStateUpdatedEventArgs> StateUpdated;
        #endregion

        /// <inheritdoc cref="object" />
        protected IntrusionArea(string uniqueId, string alarmPanelId)
        {
            // The logger is created first because every state setter logs through it.
            // Dispose(true) sets it to null, so the logging members expect an undisposed instance.
            m_logger = Logger.CreateInstanceLogger(this);
            // Capabilities start as All and Name as the unique id until the driver assigns others.
            Capabilities = IntrusionAreaCapabilities.All;
            UniqueId = uniqueId;
            Name = uniqueId;
            AlarmPanelIdentifier = alarmPanelId;
            AutomaticallyCreated = true;
        }

        /// <summary>
        /// Logger object
        /// </summary>
        protected Logger m_logger;

        /// <summary>
        /// Determine what this intrusion area can actually do in the context of the domain and
        /// how the panel is wired.
        /// </summary>
        /// <param name="action">The action to evaluate.</param>
        /// <returns>True is the action is possible, false otherwise.</returns>
        public abstract bool CanHandleAction(IntrusionAreaAction action);

        /// <summary>
        /// Performs the given action on the intrusion area.
        /// </summary>
        /// <param name="action">The action to perform.</param>
        /// <param name="delayArming">The delay before arming.</param>
        public abstract void SetActionArea(IntrusionAreaAction action, TimeSpan delayArming);

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// In charge of cleaning everything when the instance of this object is disposed.
        /// </summary>
        /// <param name="dispose"></param>
        protected virtual void Dispose(bool dispose)
        {
            // Repeated calls return here, so the logger is disposed at most once.
            if (IsDisposed == true)
            {
                return;
            }

            IsDisposed = true;
            // The logger is only touched on the Dispose() path, because from the finalizer it may
            // already have been finalized itself.
            if (dispose == true)
            {
                m_logger.Dispose();
                m_logger = null;
            }
        }

        /// <inheritdoc />
        ~IntrusionArea()
        {
            Dispose(false);
        }

        /// <summary>
        /// Declares the area's capabilities have changed.
        /// </summary>
        /// <param name="eventUtcTime">The timestamp of the change.</param>
        public void OnCapabilitiesChanged(DateTime eventUtcTime)
        {
            // The delegate is copied to a local so that a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            EventHandler<IntrusionAreaChangedEventArgs> capabilitiesChanged = CapabilitiesChanged;
            // With no subscriber this returns before m_lastModifiedUtcTime is updated, so the
            // timestamp only moves when someone listens. OnDuressExecuted and OnAlarmCanceled
            // behave the same way.
            if (capabilitiesChanged == null)
            {
                return;
            }

            m_lastModifiedUtcTime = eventUtcTime;
            // The change object itself is passed as the event arguments and is not queued.
            var change = IntrusionAreaCapabilitiesChange.Create(Capabilities, UniqueId, AlarmPanelIdentifier, m_lastModifiedUtcTime);
            capabilitiesChanged(this, change);
        }

        /// <summary>
        /// Declares the alarm panel executed silent duress for this intrusion area.
        /// </summary>
        /// <param name="eventUtcTime">The time of the duress action.</param>
        public void OnDuressExecuted(DateTime eventUtcTime)
        {
            EventHandler<IntrusionAreaChangedEventArgs> duress = Duress;
            if (duress == null)
            {
                return;
            }

            m_lastModifiedUtcTime = eventUtcTime;
            var change = IntrusionAreaDuressChange.Create(UniqueId, AlarmPanelIdentifier, eventUtcTime);
            duress(this, change);
        }

        /// <summary>
        /// Declares the alarm is no longer going off in an intrusion area.
        /// </summary>
        /// <param name="eventUtcTime">The time of the event.</param>
        protected void OnAlarmCanceled(DateTime eventUtcTime)
        {
            EventHandler<IntrusionAreaChangedEventArgs> alarmCanceled = AlarmCanceled;
            if (alarmCanceled == null)
            {
                return;
            }

            m_lastModifiedUtcTime = eventUtcTime;
            var change = IntrusionAreaAlarmCanceledChange.Create(UniqueId, AlarmPanelIdentifier, m_lastModifiedUtcTime);
            alarmCanceled(this, change);
        }

        /// <summary>
        /// Declares an alarm has been raised into an intrusion area.
        /// </summary>
        /// <param name="alarmTriggeredInput"></param>
        protected virtual void OnAlarmRaised(string alarmTriggeredInput = null)
        {
            // The message names the triggering input, or says none is involved when the id is null
            // or empty.
            m_logger.TraceDebug(new TraceEntry($"{UniqueId}'s alarm has been raised{(string.IsNullOrEmpty(alarmTriggeredInput) ? " (no input involved)" : $" by {alarmTriggeredInput}")}."));

            EventHandler<IntrusionAreaAlarmRaisedEventArgs> alarmRaised = AlarmRaised;
            if (alarmRaised == null)
            {
                return;
            }

            // This method queues nothing. SetIntrusionAreaAlarmActiveState queues its own state
            // change after calling it.
            alarmRaised(this, new IntrusionAreaAlarmRaisedEventArgs(alarmTriggeredInput));
        }

        /// <summary>
        /// Declares the bypass state has changed.
        /// </summary>
        protected virtual void OnBypassStateUpdated(BypassedState previousState, BypassedState currentState)
        {
            m_logger.TraceDebug($"{UniqueId}'s bypass state updated: {previousState}->{currentState}");

            EventHandler<IntrusionAreaBypassStateUpdatedEventArgs> bypassStateUpdated = BypassStateUpdated;
            if (bypassStateUpdated == null)
            {
                return;
            }

            bypassStateUpdated(this, new IntrusionAreaBypassStateUpdatedEventArgs(previousState, currentState));
        }

        /// <summary>
        /// Declares the state has changed.
        /// </summary>
        /// <param name="previousState">The previous state of the intrusion area.</param>
        /// <param name="currentState">The current state of the intrusion area</param>
        protected virtual void OnStateUpdated(IntrusionAreaState previousState, IntrusionAreaState currentState)
        {
            m_logger.TraceDebug(new TraceEntry()
            {
                Message = $"{UniqueId}'s state updated: {previousState}->{currentState}",
            });

            EventHandler<IntrusionAreaStateUpdatedEventArgs> stateUpdated = StateUpdated;
            if (stateUpdated == null)
            {
                return;
            }

            stateUpdated(this, new IntrusionAreaStateUpdatedEventArgs(previousState, currentState));
        }

        /// <summary>
        /// Adds a link to an input.
        /// </summary>
        /// <param name="input">The input to add.</param>
        public void AddInput(IInput input)
        {
            lock (m_inputs)
            {
                // A second input with an id already present is ignored and the first instance
                // stays. A null input or a null UniqueId throws.
                if (m_inputs.ContainsKey(input.UniqueId) == false)
                {
                    m_inputs.Add(input.UniqueId, input);
                }
            }
        }

        /// <summary>
        /// Change the internal index that gives access the last modified timestamp
        /// without triggering any change.
        /// </summary>
        /// <param name="changeUtcTime">The new change timestamp.</param>
        public void ChangeLastModifiedTimestamp(DateTime changeUtcTime)
        {
            // Only the timestamp changes. No event fires and nothing is queued.
            m_lastModifiedUtcTime = changeUtcTime;
        }

        /// <summary>
        /// Removes all inputs from our list.
        /// </summary>
        public void ClearInputs()
        {
            lock (m_inputs)
            {
                m_inputs.Clear();
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Types must match exactly, so instances of two different derived types are never
            // equal, even with the same UniqueId.
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            return ((IntrusionArea)obj).UniqueId.Equals(UniqueId);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hash and equality both use UniqueId, which has a public setter. Changing it while
            // the area is held in a hash set or used as a dictionary key makes it unreachable
            // there. A null UniqueId throws here.
            return UniqueId.GetHashCode();
        }

        /// <summary>
        /// Gets an input from its unique id.
        /// </summary>
        /// <param name="uniqueId">The unique id of the input.</param>
        /// <returns></returns>
        public IInput GetSpecificInput(string uniqueId)
        {
            lock (m_inputs)
            {
                // Returns null when no input has that id, including when uniqueId is null.
                return m_inputs.Where(input => input.Key == uniqueId).Select(input => input.Value).FirstOrDefault();
            }
        }

        /// <summary>
        /// Removes a link to an input.
        /// </summary>
        /// <param name="input">The input to remove.</param>
        public void RemoveInput(IInput input)
        {
            lock (m_inputs)
            {
                // Matching is by id, so any instance with the same UniqueId removes the stored
                // one. Ids that are not present are ignored.
                if (m_inputs.ContainsKey(input.UniqueId))
                {
                    m_inputs.Remove(input.UniqueId);
                }
            }
        }

        /// <summary>
        /// Changes the bypass state of the intrusion area when the given state is different from the current one.
        /// </summary>
        /// <param name="state">The new state of the intrusion area.</param>
        /// <param name="changeUtcTime">The timestamp of the change.</param>
        /// <param name="bypassedInput">The input that caused the bypass state changed.</param>
        /// <returns>True on state changed, false otherwise.</returns>
        public bool SetBypassedState(BypassedState state, DateTime changeUtcTime, string bypassedInput = "")
        {
            // Off, or any other state equal to the current one, is a no-op that returns false. On
            // is accepted again so further inputs can be reported. On("A") returns true, a second
            // On("A") returns false, and On("B") returns true with previous and current both On.
            // On with no input is always accepted. The default empty string and null both mean no
            // input.
            var inputDefined = !string.IsNullOrEmpty(bypassedInput);

            // A state of BypassedState.On can be used to refresh a trouble state that does not change.
            if (state != BypassedState.On && m_bypassedState == state)
            {
                return false;
            }

            if (state == BypassedState.On && inputDefined == true)
            {
                if (IsInputAlreadyRegisteredForCurrentBypassState(bypassedInput) == true)
                {
                    return false;
                }

                RegisterBypassedInput(bypassedInput);
            }
            else if (state == BypassedState.Off)
            {
                // Leaving bypass forgets the registered inputs, so after Off the same input can be
                // reported again with On.
                ClearRegisteredBypassedInputs();
            }

            // The previous state is saved before the overwrite so that the event and the queued
            // change carry both values.
            m_lastBypassedState = m_bypassedState;
            m_lastModifiedUtcTime = changeUtcTime;
            m_bypassedState = state;

            // The event is raised before the change is queued, so a handler runs before the change
            // appears in Changes.
            OnBypassStateUpdated(m_lastBypassedState, m_bypassedState);

            // Send the change to the queue.
            m_logger.TraceDebug($"Queuing bypass state change for area {UniqueId}" +
                                $"{(inputDefined == false ? " (no input involved)" : $" caused by input {bypassedInput}")}. Bypass={m_bypassedState}");
            QueueChange(IntrusionAreaBypassStateChange.Create(m_bypassedState, m_lastBypassedState, bypassedInput,
                UniqueId, AlarmPanelIdentifier, m_lastModifiedUtcTime));
            return true;
        }

        /// <summary>
        /// Changes the intrusion area state to Intrusion Alarm when the given state is different from the current one.
        /// </summary>
        /// <param name="changeUtcTime">The timestamp of the change.</param>
        /// <param name="activeInput">The input that caused the intrusion alarm.</param>
        /// <param name="forceRaise">True to force the raise even if already raised.</param>
        /// <returns>True on state changed, false otherwise.</returns>
        public bool SetIntrusionAreaAlarmActiveState(
            DateTime changeUtcTime, IInput activeInput, bool forceRaise = false)
        {
            // A null input gives a null id, which counts as no input involved.
            var activeInputUniqueId = activeInput?.UniqueId;
            var isInputDefined = !string.IsNullOrEmpty(activeInputUniqueId);

            // When forceRaise=true, the alarm is always raised even if already in this state
            // to refresh the state and report again for display purpose.
            if (forceRaise == false &&
                m_intrusionAreaState == IntrusionAreaState.AlarmActive &&
                (isInputDefined == false || IsInputAlreadyRegisteredForCurrentAlarmState(activeInputUniqueId)))
            {
                // This is reached only without forceRaise, while already AlarmActive, when no
                // input is given or the input is already registered. Example: an alarm from A
                // returns true, A again returns false, B returns true, and a call with no input
                // returns false. Outside AlarmActive any call is accepted.
                return false;
            }

            // On a re-raise the previous and current states are both AlarmActive, and StateUpdated
            // still fires with that pair.
            PreviousIntrusionAreaState = m_intrusionAreaState;
            m_lastModifiedUtcTime = changeUtcTime;
            m_intrusionAreaState = IntrusionAreaState.AlarmActive;
            if (isInputDefined == true)
            {
                // With forceRaise an id that is already registered is added again, which the set
                // ignores.
                RegisterAlarmInput(activeInputUniqueId);
            }

            // StateUpdated fires before AlarmRaised, and both fire before the change is queued.
            OnStateUpdated(PreviousIntrusionAreaState, m_intrusionAreaState);
            OnAlarmRaised(activeInputUniqueId);

            // Send the change to the queue.
            m_logger.TraceDebug($"Queuing state change for area {UniqueId}" +
                                $"{(isInputDefined == false ? " (no input involved)" : $" caused by input {activeInputUniqueId}")}. State={m_intrusionAreaState}");
            QueueChange(IntrusionAreaStateChange.Create(m_intrusionAreaState, PreviousIntrusionAreaState, activeInputUniqueId,
                UniqueId, AlarmPanelIdentifier, ContextId, m_lastModifiedUtcTime));
            return true;
        }

        /// <summary>
        /// Change the current state of the intrusion area when the given state is different from the current one.
        /// </summary>
        /// <param name="newState">The new state of the intrusion area.</param>
        /// <param name="changeUtcTime">The timestamp of the change.</param>
        /// <param name="involvedInput">An input that caused the change.</param>
        /// <returns>Returns true if the member value was changed, false otherwise.</returns>
        public bool SetIntrusionAreaState(IntrusionAreaState newState, DateTime changeUtcTime, IInput involvedInput = null)
        {
            // AlarmActive always goes through SetIntrusionAreaAlarmActiveState with forceRaise
            // false, so the rest of this method handles every other state.
            if (newState == IntrusionAreaState.AlarmActive)
            {
                return SetIntrusionAreaAlarmActiveState(changeUtcTime, involvedInput);
            }

            var involvedInputUniqueId = involvedInput?.UniqueId;
            var isInputDefined = !string.IsNullOrEmpty(involvedInputUniqueId);

            var isSameTroubleState = m_intrusionAreaState == IntrusionAreaState.Trouble &&
                                     newState == IntrusionAreaState.Trouble;
            // Setting the current state again is a no-op, except Trouble to Trouble, which may
            // report a further input.
            if (m_intrusionAreaState == newState && isSameTroubleState == false)
            {
                return false;
            }

            if (newState == IntrusionAreaState.Trouble)
            {
                if (isSameTroubleState == true)
                {
                    // We are in trouble, but not due to the same input, which implies that
                    // we need to notify our listeners since there are now more than 1 input
                    // causing this.
                    if (isInputDefined == false || involvedInput.InputState != InputState.Trouble ||
                        IsInputAlreadyRegisteredForCurrentTroubleState(involvedInputUniqueId) == true)
                    {
                        // A repeated Trouble is accepted only for a named input whose own
                        // InputState is Trouble and which is not yet registered. For example,
                        // trouble from A followed by trouble from B, with B in Trouble, returns
                        // true, while A again returns false.
                        return false;
                    }
                }

                // On the first entry into Trouble the input is registered without checking its own
                // InputState.
                RegisterTroubleInput(involvedInputUniqueId);
            }

            // Previous state and timestamp are set before the new state so that OnStateUpdated and
            // the queued change see the pair.
            PreviousIntrusionAreaState = m_intrusionAreaState;
            m_lastModifiedUtcTime = changeUtcTime;
            m_intrusionAreaState = newState;

            // Only the two armed states set IsArmed. This method never sets it back to false, so
            // leaving an armed state leaves IsArmed unchanged.
            switch (m_intrusionAreaState)
            {
                case IntrusionAreaState.MasterArmed:
                case IntrusionAreaState.PerimeterArmed:
                    IsArmed = true;
                    break;
            }

            // Alarm inputs survive a move from AlarmActive to EntryDelay and are cleared on any
            // other exit from AlarmActive. A later exit from EntryDelay does not clear them here.
            // Trouble inputs are cleared on any exit from Trouble.
            if (PreviousIntrusionAreaState == IntrusionAreaState.AlarmActive &&
                m_intrusionAreaState != IntrusionAreaState.EntryDelay)
            {
                ClearRegisteredAlarmInputs();
            }
            else if (PreviousIntrusionAreaState == IntrusionAreaState.Trouble &&
                     m_intrusionAreaState != IntrusionAreaState.Trouble)
            {
                ClearRegisteredTroubleInputs();
            }

            OnStateUpdated(PreviousIntrusionAreaState, m_intrusionAreaState);

            if (m_intrusionAreaState == IntrusionAreaState.AlarmActive)
            {
                OnAlarmRaised();
            }

            // Send the change to the queue.
            m_logger.TraceDebug($"Queuing state change for area {UniqueId}" +
                                $"{(isInputDefined == false ? " (no input involved)" : $" caused by input {involvedInputUniqueId}")}. State={m_intrusionAreaState}");
            // The change is queued only after StateUpdated has been raised.
            QueueChange(IntrusionAreaStateChange.Create(m_intrusionAreaState, PreviousIntrusionAreaState, involvedInputUniqueId,
                UniqueId, AlarmPanelIdentifier, ContextId, m_lastModifiedUtcTime));
            return true;
        }

        /// <summary>
        /// Sets arming delay attributes.
        /// </summary>
        /// <param name="armingUtcTime">Indicates when the next action will be triggered.</param>
        /// <param name="changedUtcTime">The timestamp of the change.</param>
        /// <param name="isMasterArmAfterPostpone">Indicates whether the next action will result in a master arm state.</param>
        /// <param name="armingDelayAfterPostpone">Indicates delay before the master arm action.</param>
        public void SetNextArmingUtcTime(DateTime armingUtcTime, DateTime changedUtcTime,
            bool isMasterArmAfterPostpone, TimeSpan armingDelayAfterPostpone)
        {
            // Only the arming-delay fields and the timestamp change. IntrusionAreaUpdated is the
            // sole notification and nothing is queued.
            m_lastModifiedUtcTime = changedUtcTime;
            NextArmingUtcTime = armingUtcTime;
            IsMasterArmedAfterPostpone = isMasterArmAfterPostpone;
            ArmingDelayAfterPostpone = armingDelayAfterPostpone;

            IntrusionAreaUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks whether the state transition test is successful and returns an awaitable task.
        /// </summary>
        /// <param name="testFunc">The state transition test function.</param>
        /// <param name="timeout">The timeout.</param>
        public Task<bool> SignalWhenStateTransitionTestSucceeds(
            Func<IntrusionAreaState, IntrusionAreaState, bool> testFunc, TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<bool>();

            // A transition that is already satisfied when this is called completes at once,
            // without creating the timer.
            if (testFunc(PreviousIntrusionAreaState, IntrusionAreaState) == true)
            {
                tcs.SetResult(true);
                return tcs.Task;
            }

            var done = false;
            var lockObj = new object();
            // The timer fires once. Interval must be above zero and at most Int32.MaxValue
            // milliseconds or the setter throws ArgumentException, so a zero or negative timeout
            // throws here.
            var timer = new Timer
            {
                AutoReset = false,
                Interval = timeout.TotalMilliseconds,
            };

            // Declared as null first so the handler can refer to itself when unsubscribing.
            EventHandler<IntrusionAreaStateUpdatedEventArgs> stateUpdatedCallback = null;
            Action<bool> reportDoneAction = result =>
            {
                // The lock and the done flag let only the first of success or timeout complete the
                // task, because a second SetResult would throw InvalidOperationException.
                lock (lockObj)
                {
                    try
                    {
                        if (done == false)
                        {
                            done = true;
                            timer.Stop();
                            // Continuations may run inline here, on the timer thread or on the
                            // thread raising StateUpdated, while lockObj is held.
                            tcs.SetResult(result);
                        }
                    }
                    finally
                    {
                        // Unsubscribing happens on every call, including after completion.
                        // Removing a handler that is not subscribed does nothing.
                        StateUpdated -= stateUpdatedCallback;
                    }
                }
            };

            stateUpdatedCallback = (sender, args) =>
            {
                // The test receives the pair carried by each StateUpdated event, not the current
                // properties.
                if (testFunc(args.PreviousState, args.CurrentState) == true)
                {
                    reportDoneAction(true);
                }
            };
            // A timeout completes the task with false. The timer never cancels or faults it.
            timer.Elapsed += (sender, args) => reportDoneAction(false);

            // Subscribing before the second test closes the window in which a transition between
            // the first test and the subscription would be missed.
            timer.Start();
            StateUpdated += stateUpdatedCallback;
            if (testFunc(PreviousIntrusionAreaState, IntrusionAreaState) == true)
            {
                reportDoneAction(true);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Starts the Intrusion alarm on the inputs that can trigger one.
        /// </summary>
        public virtual void TriggerIntrusionAlarm()
        {
            // No-op
        }

        /// <summary>
        /// Clears the list of the registered alarm inputs.
        /// </summary>
        protected void ClearRegisteredAlarmInputs()
        {
            m_logger.TraceDebug($"clearing registered alarm inputs on {UniqueId}");

            m_alarmInputs.Clear();
        }

        /// <summary>
        /// Clears the list of the registered bypassed inputs.
        /// </summary>
        protected void ClearRegisteredBypassedInputs()
        {
            m_logger.TraceDebug($"clearing registered bypassed inputs on {UniqueId}");

            m_bypassedInputs.Clear();
        }

        /// <summary>
        /// Clears the list of the registered trouble inputs.
        /// </summary>
        protected void ClearRegisteredTroubleInputs()
        {
            m_logger.TraceDebug($"clearing registered trouble inputs on {UniqueId}");

            m_troubleInputs.Clear();
        }

        /// <summary>
        /// Checks whether the input unique id is already registered in the current alarm state.
        /// </summary>
        /// <param name="inputUniqueId">The unique id of the input to check.</param>
        /// <returns>True if the input is already registered, false otherwise.</returns>
        protected bool IsInputAlreadyRegisteredForCurrentAlarmState(string inputUniqueId)
        {
            return m_alarmInputs.Contains(inputUniqueId);
        }

        /// <summary>
        /// Checks whether the input unique id is already registered in the current bypassed state.
        /// </summary>
        /// <param name="inputUniqueId">The unique id of the input to check.</param>
        /// <returns>True if the input is already registered, false otherwise.</returns>
        protected bool IsInputAlreadyRegisteredForCurrentBypassState(string inputUniqueId)
        {
            return m_bypassedInputs.Contains(inputUniqueId);
        }

        /// <summary>
        /// Checks whether the input unique id is already registered in the current trouble state.
        /// </summary>
        /// <param name="inputUniqueId">The unique id of the input to check.</param>
        /// <returns>True if the input is already registered, false otherwise.</returns>
        protected bool IsInputAlreadyRegisteredForCurrentTroubleState(string inputUniqueId)
        {
            return m_troubleInputs.Contains(inputUniqueId);
        }

        /// <summary>
        /// Adds the indicated input unique id to the list of registered alarm inputs.
        /// </summary>
        /// <param name="inputUniqueId">The unique id of the input to add.</param>
        /// <returns>Returns true if the inout is not already registered, false otherwise.</returns>
        protected bool RegisterAlarmInput(string inputUniqueId)
        {
            m_logger.TraceDebug($"registering {inputUniqueId} as an alarm input on {UniqueId}");

            // HashSet.Add returns false for an id that is already registered and leaves the set
            // unchanged.
            return m_alarmInputs.Add(inputUniqueId);
        }

        /// <summary>
        /// Adds the indicated input unique id to the list of registered bypassed inputs.
        /// </summary>
        /// <param name="inputUniqueId">The unique id of the input to add.</param>
        /// <returns>Returns true if the inout is not already registered, false otherwise.</returns>
        protected bool RegisterBypassedInput(string inputUniqueId)
        {
            m_logger.TraceDebug($"registering {inputUniqueId} as a bypassed input on {UniqueId}");

            return m_bypassedInputs.Add(inputUniqueId);
        }

        /// <summary>
        /// Adds the indicated input unique id to the list of registered trouble inputs.
        /// </summary>
        /// <param name="inputUniqueId">The unique id of the input to add.</param>
        /// <returns>Returns true if the inout is not already registered, false otherwise.</returns>
        protected bool RegisterTroubleInput(string inputUniqueId)
        {
            m_logger.TraceDebug($"registering {inputUniqueId} as an trouble input on {UniqueId}");

            return m_troubleInputs.Add(inputUniqueId);
        }

        /// <summary>
        /// Removes the input unique id from the list of registered alarm inputs.
        /// </summary>
        /// <param name="id">The input unique id to remove.</param>
        /// <returns>Returns the number of remaining alarm input after the removal.</returns>
        protected int RemoveAlarmInput(string id)
        {
            // Removing an id that is not registered leaves the count unchanged. A return of zero
            // means no alarm input remains.
            m_alarmInputs.Remove(id);
            return m_alarmInputs.Count;
        }

        private void QueueChange(IIntrusionAreaChange change)
        {
            // The queue is concurrent, so enqueuing here and draining Changes on another thread
            // need no further locking.
            m_changes.Enqueue(change);
        }
    }
}
