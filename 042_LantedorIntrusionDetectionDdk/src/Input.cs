using Lantedor.IntrusionDetection.Common.Enumerations;
using System;
using System.Collections.Concurrent;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Base definition of an intrusion input.
    /// </summary>
    public class Input : IInput
    {
        #region Private members
        /// <summary>
        /// These fields start at the enum zero values and DateTime.MinValue until the first
        /// accepted change.
        /// </summary>
        private BypassedState m_bypassedState;
        private InputState m_inputState;
        private DateTime m_lastModifiedUtcTime;
        private BypassedState m_previousBypassedState;
        /// <summary>
        /// Holds each accepted state or bypass change until it is drained through Changes. Settings
        /// changes are not queued.
        /// </summary>
        private readonly ConcurrentQueue<IChange> m_changes = new ConcurrentQueue<IChange>();
        #endregion

        #region Public fields
        /// <summary>
        /// The current bypass state according to what has been reported by the panel.
        /// </summary>
        public BypassedState BypassedState => m_bypassedState;

        /// <summary>
        /// Returns a queue of the changes since the last retrieval.
        /// </summary>
        public ConcurrentQueue<IChange> Changes => m_changes;

        /// <summary>
        /// Indicates whether the input is normally opened or closed.
        /// </summary>
        public ContactType ContactType { get; set; }

        /// <inheritdoc />
        public Guid EntityGuid { get; set; }

        /// <summary>
        /// The current state according to what has been reported by the panel.
        /// </summary>
        public InputState InputState => m_inputState;

        /// <summary>
        /// Indicates whether the intrusion input is actually bypassed.
        /// </summary>
        public bool IsBypassed => m_bypassedState == BypassedState.On;

        /// <summary>
        /// Indicates whether the object is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The timestamp when the last modification was triggered.
        /// </summary>
        public DateTime LastModifiedUtcTime => m_lastModifiedUtcTime;

        /// <summary>
        /// The previous bypass state according to what has been reported by the panel.
        /// </summary>
        public BypassedState PreviousBypassedState => m_previousBypassedState;

        /// <inheritdoc />
        public string UniqueId { get; private set; }
        #endregion

        #region Internal members
        /// <summary>
        /// The unique ID of the panel this input belongs to.
        /// </summary>
        internal string AlarmPanelIdentifier { get; set; }
        #endregion

        #region Public events
        /// <summary>
        /// Notifies of a change in the input's bypass state.
        /// </summary>
        public event EventHandler<InputBypassStateUpdatedEventArgs> BypassStateUpdated;

        /// <summary>
        /// Notifies of a change in the input's settings.
        /// </summary>
        public event EventHandler<SettingsChangedEventArgs> SettingsChanged;

        /// <summary>
        /// Notifies of a change in the input's state.
        /// </summary>
        public event EventHandler<InputStateUpdatedEventArgs> StateUpdated;
        #endregion

        /// <inheritdoc cref="object" />
        public Input(string uniqueId, string alarmPanelId)
        {
            // ContactType stays Unknown until a driver sets it.
            m_logger = Logger.CreateInstanceLogger(this);
            UniqueId = uniqueId;
            AlarmPanelIdentifier = alarmPanelId;
            ContactType = ContactType.Unknown;
        }

        /// <summary>
        /// Logger object
        /// </summary>
        protected Logger m_logger;

        /// <inheritdoc/>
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
            // Repeated calls return here. The logger is disposed and set to null only on the
            // Dispose() path, so the logging members expect an undisposed instance.
            if (IsDisposed == true)
            {
                return;
            }

            IsDisposed = true;
            if (dispose == true)
            {
                m_logger.Dispose();
                m_logger = null;
            }
        }

        /// <inheritdoc />
        ~Input() { Dispose(false); }

        /// <summary>
        /// Declares the bypass state has changed.
        /// </summary>
        protected virtual void OnBypassStateUpdated(BypassedState previousState, BypassedState currentState)
        {
            m_logger.TraceDebug($"{UniqueId}'s bypass state updated: {previousState}->{currentState}");

            // Copied to a local so that a handler removed on another thread between the check and
            // the call cannot cause a NullReferenceException.
            EventHandler<InputBypassStateUpdatedEventArgs> bypassStateUpdated = BypassStateUpdated;
            if (bypassStateUpdated == null)
            {
                return;
            }

            bypassStateUpdated(this, new InputBypassStateUpdatedEventArgs(previousState, currentState));
        }

        /// <inheritdoc cref="SettingsChanged"/>
        protected virtual void OnSettingsChanged(XElement settings)
        {
            SettingsChanged?.Invoke(this, new SettingsChangedEventArgs(settings));
        }

        /// <inheritdoc cref="StateUpdated"/>
        protected virtual void OnStateUpdated(InputState previousState, InputState currentState)
        {
            m_logger.TraceDebug($"{UniqueId}'s state updated: {previousState}->{currentState}");

            EventHandler<InputStateUpdatedEventArgs> stateUpdated = StateUpdated;
            if (stateUpdated == null)
            {
                return;
            }

            stateUpdated(this, new InputStateUpdatedEventArgs(previousState, currentState));
        }

        /// <summary>
        /// Applies the given settings to the input.
        /// </summary>
        /// <param name="configuration">The settings to apply.</param>
        public virtual void ApplySettings(XElement configuration) { }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Equal only for the exact same type and UniqueId. UniqueId has a private setter, so
            // the hash stays stable after construction. A null UniqueId throws.
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            return ((Input)obj).UniqueId.Equals(UniqueId);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return UniqueId.GetHashCode();
        }

        /// <summary>
        /// Gets the settings of the input.
        /// </summary>
        /// <returns>The settings, or null when there are none.</returns>
        public virtual XElement GetSettings()
        {
            // The base has no settings, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Changes the bypass state of the intrusion input when the given state is different from the current one.
        /// </summary>
        /// <param name="state">The new state of the intrusion input.</param>
        /// <param name="changeUtcTime">The timestamp of the change</param>
        public void SetBypassedState(BypassedState state, DateTime changeUtcTime)
        {
            // Unlike the area, a repeated bypass state is never re-reported: no event fires,
            // nothing is queued and the timestamp stays.
            if (m_bypassedState == state)
            {
                return;
            }

            // Previous value and timestamp are stored before the new state so that the event and
            // the queued change carry both.
            m_previousBypassedState = m_bypassedState;
            m_lastModifiedUtcTime = changeUtcTime;
            m_bypassedState = state;
            // The event is raised before the change is queued, so a handler runs before the change
            // appears in Changes.
            OnBypassStateUpdated(m_previousBypassedState, m_bypassedState);

            // Send the change to the queue.
            m_logger.TraceDebug($"Queuing bypass state change for input {UniqueId}. Bypass={m_bypassedState}");
            QueueChange(InputBypassStateChange.Create(m_bypassedState, m_previousBypassedState,
                UniqueId, AlarmPanelIdentifier, LastModifiedUtcTime));
        }

        /// <summary>
        /// Changes the current state of the intrusion input when the given state is different from the current one.
        /// </summary>
        /// <param name="state">The new state of the intrusion input.</param>
        /// <param name="changeUtcTime">The timestamp of the change</param>
        public void SetInputState(InputState state, DateTime changeUtcTime)
        {
            // An unchanged state returns without touching the timestamp.
            if (m_inputState == state)
            {
                return;
            }

            // The previous input state lives only in this local. The class does not store it.
            InputState previousState = m_inputState;
            m_lastModifiedUtcTime = changeUtcTime;
            m_inputState = state;

            OnStateUpdated(previousState, m_inputState);

            // Send the change to the queue.
            m_logger.TraceDebug($"Queuing state change for input {UniqueId}. State={m_inputState}");
            QueueChange(InputStateChange.Create(m_inputState, previousState, UniqueId,
                AlarmPanelIdentifier, LastModifiedUtcTime));
        }

        /// <inheritdoc cref="IInput.TriggerIntrusionAlarm"/>
        public virtual void TriggerIntrusionAlarm()
        {
            // No-op
        }

        private void QueueChange(IInputChange change)
        {
            m_changes.Enqueue(change);
        }
    }
}
