using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.Sdk.Intrusion;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Represents an alarm panel managed.
    /// </summary>
    public abstract class AlarmPanel : IAlarmPanel, IDisposable, IChangesProvider
    {
        #region Fields

        private readonly ConcurrentQueue<IChange> m_changes = new ConcurrentQueue<IChange>();
        private readonly List<ICustomEvent> m_customEvents = new List<ICustomEvent>();
        private readonly Queue<DdkEventArgs> m_eventsQueue = new Queue<DdkEventArgs>();
        private readonly List<Input> m_inputs = new List<Input>();
        private readonly List<IntrusionArea> m_intrusionAreas = new List<IntrusionArea>();
        private readonly object m_nameLock = new object();
        private readonly List<Output> m_ouputs = new List<Output>();
        private readonly object m_syncRoot = new object();
        private readonly object m_uniqueIdLock = new object();

        private AlarmPanelOnlineState m_alarmPanelState = AlarmPanelOnlineState.Offline;
        private bool m_disposingOrDisposed;
        private ManualResetEvent m_enqueueEvent = new ManualResetEvent(false);
        private DateTime m_lastModifiedUtcTime;
        private string m_name;
        private bool m_offlineLogsProcessed;
        private ManualResetEvent m_processedLogsEvent = new ManualResetEvent(false);
        private Thread m_processingThread;
        private ReadOnlyCollection<ICustomEvent> m_readOnlyCustomEvents;
        private ReadOnlyCollection<Input> m_readOnlyInputs;
        private ReadOnlyCollection<IntrusionArea> m_readOnlyIntrusionAreas;
        private ReadOnlyCollection<Output> m_readOnlyOutputs;
        private string m_uniqueId;
        #endregion Fields

        #region Constructor

        /// <summary>
        /// Instantiate a new instance of Alarm panel
        /// </summary>
        protected AlarmPanel()
        {
            // This resets the processed-logs handle, so a new panel raises no queued events until
            // the driver reports its offline logs as processed.
            OfflineLogsProcessed = false;
        }

        #endregion Constructor

        #region Abstract members

        /// <summary>
        /// Gets the capabilities of the alarm panel.
        /// </summary>
        public abstract AlarmPanelCapabilities Capabilities { get; }

        /// <summary>
        /// Gets or sets the current time of the alarm panel, in UTC.
        /// </summary>
        public abstract DateTime CurrentUtcTime { get; set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public abstract Version FirmwareVersion { get; }

        /// <summary>
        /// Gets the IP address.
        /// </summary>
        public abstract string IPAddress { get; }

        /// <summary>
        /// Gets or sets whether the area input list is supported.
        /// </summary>
        public abstract bool IsAreaInputListSupported { get; set; }

        /// <summary>
        /// Gets or sets whether the alarm panel is initialized.
        /// </summary>
        public abstract bool IsInitialized { get; set; }

        /// <summary>
        /// Gets the manufacturer.
        /// </summary>
        public abstract string Manufacturer { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public abstract string Model { get; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public abstract XElement Settings { get; }

        /// <summary>
        /// Gets whether the alarm panel is online.
        /// </summary>
        public abstract bool Online { get; }

        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        public abstract TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// Adds an intrusion area with the given unique identifier.
        /// </summary>
        public abstract IntrusionArea AddIntrusionArea(string uniqueId);

        /// <summary>
        /// Applies the settings.
        /// </summary>
        public abstract void ApplySettings(XElement configuration, bool connect);

        /// <summary>
        /// Clears the event logs.
        /// </summary>
        public abstract void ClearEventLogs();

        /// <summary>
        /// Gets the class unique identifier.
        /// </summary>
        public abstract Guid GetClassGuid();

        /// <summary>
        /// Gets the event logs since the given time.
        /// </summary>
        public abstract List<Event> GetEventLogs(DateTime startTimeUtc);

        /// <summary>
        /// Connects to the alarm panel.
        /// </summary>
        protected abstract Task<bool> Connect();

        #endregion Abstract members

        #region Properties

        public bool IsActivated { get; set; }

        public bool IsLegacyDriver
        {
            // This base class always reports itself as a legacy driver.
            get { return true; }
        }

        public AlarmPanelAcFailureState ACFailure { get; private set; }

        public AlarmPanelOnlineState AlarmPanelState
        {
            get { return m_alarmPanelState; }
        }

        public AlarmPanelBatteryFailureState BatteryFailure { get; private set; }

        public ConcurrentQueue<IChange> Changes
        {
            get { return m_changes; }
        }

        public Guid EntityGuid { get; set; }

        public string Identifier
        {
            // The class guid's string form is followed directly by UniqueId, with no separator. A
            // null UniqueId adds nothing, so the result is the guid alone.
            get { return GetClassGuid() + UniqueId; }
        }

        public ReadOnlyCollection<Input> Inputs
        {
            // This is a live read-only view of the list, not a snapshot. Later adds and removes
            // show through it, and enumerating it does not take the list lock.
            get { return m_readOnlyInputs ?? (m_readOnlyInputs = new ReadOnlyCollection<Input>(m_inputs)); }
        }

        public ReadOnlyCollection<IntrusionArea> IntrusionAreas
        {
            get { return m_readOnlyIntrusionAreas ?? (m_readOnlyIntrusionAreas = new ReadOnlyCollection<IntrusionArea>(m_intrusionAreas)); }
        }

        public DateTime LastModifiedUtcTime
        {
            get { return m_lastModifiedUtcTime; }
        }

        public string Name
        {
            get
            {
                lock (m_nameLock)
                {
                    return m_name;
                }
            }
            set
            {
                lock (m_nameLock)
                {
                    // Setting the same name again raises nothing. OnNameChanged runs while the
                    // name lock is held, so an override that reads Name on another thread would
                    // block until it returns.
                    if (m_name == value)
                    {
                        return;
                    }
                    var oldName = m_name;
                    m_name = value;
                    OnNameChanged(oldName, m_name);
                }
            }
        }

        public bool OfflineLogsProcessed
        {
            get { return m_offlineLogsProcessed; }
            set
            {
                // The value is stored even during disposal, but the wait handle is left alone
                // then, because Dispose may already have closed it and set it to null.
                m_offlineLogsProcessed = value;
                if (m_disposingOrDisposed)
                {
                    return;
                }
                if (value)
                {
                    m_processedLogsEvent.Set();
                    return;
                }
                m_processedLogsEvent.Reset();
            }
        }

        public ReadOnlyCollection<Output> Outputs
        {
            get { return m_readOnlyOutputs ?? (m_readOnlyOutputs = new ReadOnlyCollection<Output>(m_ouputs)); }
        }

        public AlarmPanelTamperState Tamper { get; private set; }

        public string UniqueId
        {
            get
            {
                lock (m_uniqueIdLock)
                {
                    return m_uniqueId;
                }
            }
            set
            {
                lock (m_uniqueIdLock)
                {
                    // OnUniqueIdChanged, and with it the UniqueIdChanged handlers, run while the
                    // id lock is held. The trace is logged under the new id.
                    if (m_uniqueId != value)
                    {
                        TraceDebug(value, string.Format("Changing UniqueId from {0} to {1}.", m_uniqueId, value));
                        var oldId = m_uniqueId;
                        m_uniqueId = value;
                        OnUniqueIdChanged(oldId, m_uniqueId);
                    }
                }
            }
        }

        protected bool IsDisposed { get; private set; }

        protected bool IsSettingsChangedRegistered
        {
            get { return SettingsChanged != null; }
        }

        #endregion Properties

        #region Events

        public event EventHandler ConnectionError;
        public event EventHandler<CustomEventUpdatedEventArgs> CustomEventDiscovered;
        public event EventHandler<CustomEventUpdatedEventArgs> CustomEventRemoved;
        public event EventHandler<CustomEventUpdatedEventArgs> CustomEventUpdated;
        public event EventHandler<EntityChangedEventArgs> EntityChanged;
        [Browsable(false)]
        public event EventHandler Disposed;
        public event EventHandler<SettingsChangedEventArgs> InputSettingsChanged;
        public event EventHandler<InputUpdatedEventArgs> InputUpdated;
        public event EventHandler<EntityRunningStateChangeRequestedEventArgs> EntityRunningStateChangeRequested;
        public event EventHandler IntrusionAreaUpdated;
        public event EventHandler<CustomEventEventArgs> RaiseCustomEvent;
        public event EventHandler<SettingsChangedEventArgs> SettingsChanged;
        public event EventHandler<SpecificTraceEventArgs> SpecificTraceEvent;
        public event EventHandler StartProcessingEvents;
        public event EventHandler StopProcessingEvents;
        public event EventHandler<UniqueIdChangedEventArgs> UniqueIdChanged;
        internal event EventHandler<IntrusionUnitChangedEventArgs> AlarmPanelChanged;
        internal event EventHandler<InputChangedEventArgs> InputStateChanged;
        internal event EventHandler<IntrusionAreaChangedEventArgs> IntrusionAreaStateChanged;

        #endregion Events

        #region Public methods

        /// <summary>
        /// Disposes the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing of the AlarmPanel object.
        /// </summary>
        /// <param name="disposing">True to dispose unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Any call after the first is a no-op.
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Disposed is raised before the disposing flag is set, so handlers still see a
                // live panel with its inputs, areas and running processing thread.
                OnDisposed();

                // The order here matters. The flag is set first, then both handles are signalled
                // to free the processing thread, then Join waits for that thread to leave its
                // loop. Only after that are the handles closed, because the thread waits on them
                // until it exits.
                m_disposingOrDisposed = true;
                if (m_enqueueEvent != null)
                {
                    m_enqueueEvent.Set();
                }
                if (m_processedLogsEvent != null)
                {
                    m_processedLogsEvent.Set();
                }

                ClearAlarmPanel();

                if (m_processingThread != null)
                {
                    m_processingThread.Join();
                    m_processingThread = null;
                }

                if (m_enqueueEvent != null)
                {
                    m_enqueueEvent.Close();
                    m_enqueueEvent = null;
                }
                if (m_processedLogsEvent != null)
                {
                    m_processedLogsEvent.Close();
                    m_processedLogsEvent = null;
                }

                // Events that were queued but never raised are discarded here, including any that
                // were waiting for the offline logs.
                m_eventsQueue.Clear();
            }

            IsDisposed = true;
        }

        /// <summary>
        /// Destructor for the AlarmPanel class
        /// </summary>
        ~AlarmPanel()
        {
            // The finalizer path releases nothing and only marks the panel disposed. The thread
            // and wait handles are released only through Dispose().
            Dispose(false);
        }

        /// <summary>
        /// Performs the diagnostic of the intrusion unit.
        /// </summary>
        /// <returns>A task with all diagnostic items found.</returns>
        public virtual Task<List<IntrusionUnitDiagnosticItem>> PerformDiagnosticAsync()
        {
            // The default yields a completed task with a null list, not an empty one, so callers
            // must handle null.
            return Task.FromResult((List<IntrusionUnitDiagnosticItem>)null);
        }

        /// <summary>
        /// Called when this Alarm Panel has been linked to an AlarmPanelManager.
        /// </summary>
        public virtual void OnLinkedToAlarmPanelManager()
        {
        }

        /// <summary>
        /// Adds a custom event to the alarm panel.
        /// </summary>
        public void AddCustomEvent(ICustomEvent customEvent)
        {
            lock (m_customEvents)
            {
                if (!m_customEvents.Contains(customEvent))
                {
                    m_customEvents.Add(customEvent);
                }
            }
        }

        /// <summary>
        /// Adds an input to the alarm panel.
        /// </summary>
        public void AddInput(Input input)
        {
            lock (m_inputs)
            {
                // An input that is already present is ignored, so its settings handler is attached
                // only once.
                if (!m_inputs.Contains(input))
                {
                    m_inputs.Add(input);
                    SubscribeInput(input);
                    TraceDebug(Identifier, string.Format("Added an input.  Panel now associated with {0} inputs.", m_inputs.Count));
                }
            }
        }

        /// <summary>
        /// Adds an intrusion area to the alarm panel.
        /// </summary>
        public void AddIntrusionArea(IntrusionArea intrusionArea)
        {
            lock (m_intrusionAreas)
            {
                if (m_intrusionAreas.Contains(intrusionArea))
                {
                    return;
                }
                TraceDebug(Identifier, string.Format("************** Adding Intrusion Area {0} to AlaramPanel {1}  **************************\n\r", intrusionArea.Name, Name));
                m_intrusionAreas.Add(intrusionArea);
                SubscribeIntrusionArea(intrusionArea);
            }
        }

        /// <summary>
        /// Adds an output to the alarm panel.
        /// </summary>
        public void AddOutput(Output output)
        {
            lock (m_ouputs)
            {
                if (m_ouputs.Contains(output))
                {
                    return;
                }
                m_ouputs.Add(output);
            }
        }

        /// <summary>
        /// Applies the settings and connects.
        /// </summary>
        public void ApplySettings(XElement configuration)
        {
            // This overload always connects after applying the settings.
            ApplySettings(configuration, true);
        }

        /// <summary>
        /// Removes all inputs, outputs, intrusion areas and custom events.
        /// </summary>
        public void ClearAlarmPanel()
        {
            // Handlers are detached before anything is disposed, so disposing an input or area
            // cannot reach this panel. Outputs and custom events are only removed from their
            // lists, not disposed.
            lock (m_inputs)
            {
                m_inputs.ForEach(UnsubscribeInput);
                m_inputs.ForEach(i => i.Dispose());
                m_inputs.Clear();
            }

            lock (m_ouputs)
            {
                m_ouputs.Clear();
            }

            lock (m_intrusionAreas)
            {
                foreach (var area in m_intrusionAreas)
                {
                    UnsubscribeIntrusionArea(area);
                    area.Dispose();
                }
                m_intrusionAreas.Clear();
            }

            lock (m_customEvents)
            {
                m_customEvents.Clear();
            }
        }

        /// <summary>
        /// Starts the event processing and connects to the alarm panel.
        /// </summary>
        public Task<bool> ConnectToAlarmPanel()
        {
            // The consumer is started before Connect, so events queued while connecting are not
            // lost. They are still held until the offline logs are processed.
            InitializeProcessingQueue();
            return Connect();
        }

        /// <summary>
        /// Determines whether the alarm panel contains the intrusion area.
        /// </summary>
        public bool ContainsIntrusionArea(Guid intrusionAreaGuid)
        {
            return IntrusionAreas.Any(area => area.EntityGuid == intrusionAreaGuid);
        }

        /// <summary>
        /// Requests the creation of an intrusion area.
        /// </summary>
        public IntrusionArea CreateIntrusionArea(string intrusionAreaUniqueId)
        {
            IntrusionArea createdArea = null;
            // Panels that find their areas on their own refuse manual creation. Null is returned
            // when an area with this unique id already exists, or when the subclass creates
            // nothing.
            if (Capabilities.HasFlag(AlarmPanelCapabilities.AutomaticIntrusionAreaDetection))
            {
                throw new InvalidOperationException("The Intrusion Unit doesn't allow manual creation of intrusion area.");
            }

            IEnumerable<IntrusionArea> existingAreas;
            lock (m_intrusionAreas)
            {
                existingAreas = m_intrusionAreas.Where(intrusionArea => intrusionArea.UniqueId == intrusionAreaUniqueId);
            }

            if (!existingAreas.Any())
            {
                createdArea = OnIntrusionAreaCreationRequested(intrusionAreaUniqueId);
                if (createdArea != null)
                {
                    // The area is marked as manually created, so it can be told apart from areas
                    // the panel found on its own.
                    createdArea.AutomaticallyCreated = false;
                }
            }
            return createdArea;
        }

        /// <summary>
        /// Called when the events have been registered.
        /// </summary>
        public virtual void EventsRegistered()
        {
        }

        /// <summary>
        /// Gets the custom events.
        /// </summary>
        public ReadOnlyCollection<ICustomEvent> GetCustomEvents()
        {
            return m_readOnlyCustomEvents ?? (m_readOnlyCustomEvents = new ReadOnlyCollection<ICustomEvent>(m_customEvents));
        }

        /// <summary>
        /// Gets the intrusion area holding the given input.
        /// </summary>
        public IntrusionArea GetIntrusionAreaFromDdkInput(string inputUniqueId)
        {
            lock (m_intrusionAreas)
            {
                return m_intrusionAreas.FirstOrDefault(area => area.Inputs.Any(input => input.UniqueId == inputUniqueId));
            }
        }

        /// <summary>
        /// Gets a custom event by its unique identifier.
        /// </summary>
        public ICustomEvent GetSpecificCustomEvent(Guid uniqueId)
        {
            lock (m_customEvents)
            {
                return m_customEvents.FirstOrDefault(i => i.UniqueId == uniqueId);
            }
        }

        /// <summary>
        /// Gets an input by its unique identifier.
        /// </summary>
        public Input GetSpecificInput(string uniqueId)
        {
            lock (m_inputs)
            {
                return m_inputs.FirstOrDefault(i => i.UniqueId == uniqueId);
            }
        }

        /// <summary>
        /// Gets an intrusion area by its entity guid.
        /// </summary>
        public IntrusionArea GetSpecificInstrusionArea(Guid entityGuid)
        {
            lock (m_intrusionAreas)
            {
                return m_intrusionAreas.FirstOrDefault(ia => ia.EntityGuid == entityGuid);
            }
        }

        /// <summary>
        /// Gets an intrusion area by its unique identifier.
        /// </summary>
        public IntrusionArea GetSpecificInstrusionArea(string uniqueId)
        {
            lock (m_intrusionAreas)
            {
                return m_intrusionAreas.FirstOrDefault(area => area.UniqueId == uniqueId);
            }
        }

        /// <summary>
        /// Gets an output by its unique identifier.
        /// </summary>
        public Output GetSpecificOutput(string uniqueId)
        {
            return m_ouputs.FirstOrDefault(o => o.UniqueId == uniqueId);
        }

        /// <summary>
        /// Determines whether the configuration clashes with another panel.
        /// </summary>
        public virtual bool IsConfigurationClashing(AlarmPanel otherPanel)
        {
            return false;
        }

        /// <summary>
        /// Removes an input from the alarm panel.
        /// </summary>
        public void RemoveInput(Input input)
        {
            lock (m_inputs)
            {
                if (!m_inputs.Contains(input))
                {
                    return;
                }
                // The input leaves the panel's list before its area is looked up. That lookup goes
                // through the areas' own input lists, so the source area is still found. This
                // nests the m_intrusionAreas lock inside the m_inputs lock, so code that takes
                // both must take them in that order.
                m_inputs.Remove(input);
                TraceDebug(Identifier, string.Format("Removed an input.  Panel now associated with {0} inputs.", m_inputs.Count));
                var area = GetIntrusionAreaFromDdkInput(input.UniqueId);
                var sourceAreaUniqueId = area != null ? area.UniqueId : string.Empty;
                // The reassignment is reported before the input is disposed.
                OnInputReassigned(input.UniqueId, sourceAreaUniqueId, string.Empty);
                input.Dispose();
            }
        }

        /// <summary>
        /// Removes an intrusion area by its entity guid.
        /// </summary>
        public void RemoveIntrusionArea(Guid entityGuid)
        {
            var area = GetSpecificInstrusionArea(entityGuid);
            InternalRemoveIntrusionArea(area);
        }

        /// <summary>
        /// Removes an intrusion area.
        /// </summary>
        public void RemoveIntrusionArea(IntrusionArea area)
        {
            InternalRemoveIntrusionArea(area);
        }

        /// <summary>
        /// Removes an intrusion area by its unique identifier.
        /// </summary>
        public void RemoveIntrusionArea(string id)
        {
            var area = GetSpecificInstrusionArea(id);
            InternalRemoveIntrusionArea(area);
        }

        /// <summary>
        /// Called when the role is about to be disposed.
        /// </summary>
        public virtual void RoleIsAboutToBeDisposed()
        {
        }

        /// <summary>
        /// Removes an output from the alarm panel.
        /// </summary>
        public void RemoveOutput(Output output)
        {
            lock (m_ouputs)
            {
                if (m_ouputs.Contains(output))
                {
                    m_ouputs.Remove(output);
                }
            }
        }

        public void TraceDebug(string alarmPanelId, string debugMessage)
        {
            TraceDebug(alarmPanelId, new TraceEntry(debugMessage));
        }

        public void TraceError(string alarmPanelId, string errorMessage)
        {
            TraceError(alarmPanelId, new TraceEntry(errorMessage));
        }

        public void TraceInformation(string alarmPanelId, string infoMessage)
        {
            TraceInformation(alarmPanelId, new TraceEntry(infoMessage));
        }

        public void TraceWarning(string alarmPanelId, string warningMessage)
        {
            TraceWarning(alarmPanelId, new TraceEntry(warningMessage));
        }

        public void TraceDebug(string alarmPanelId, TraceEntry debugMessage)
        {
            // The handler is copied to a local first, so a listener that unsubscribes between the
            // check and the call cannot cause a null reference.
            var temp = SpecificTraceEvent;
            temp?.Invoke(this, new SpecificTraceEventArgs(SpecificTraceEventArgs.TraceType.Debug, alarmPanelId, debugMessage));
        }

        public void TraceError(string alarmPanelId, TraceEntry errorMessage)
        {
            var temp = SpecificTraceEvent;
            temp?.Invoke(this, new SpecificTraceEventArgs(SpecificTraceEventArgs.TraceType.Error, alarmPanelId, errorMessage));
        }

        public void TraceInformation(string alarmPanelId, TraceEntry infoMessage)
        {
            var temp = SpecificTraceEvent;
            temp?.Invoke(this, new SpecificTraceEventArgs(SpecificTraceEventArgs.TraceType.Information, alarmPanelId, infoMessage));
        }

        public void TraceWarning(string alarmPanelId, TraceEntry warningMessage)
        {
            var temp = SpecificTraceEvent;
            temp?.Invoke(this, new SpecificTraceEventArgs(SpecificTraceEventArgs.TraceType.Warning, alarmPanelId, warningMessage));
        }

        /// <summary>
        /// Pushes the pending changes of the inputs, custom events, intrusion areas and the panel itself to the events queue.
        /// </summary>
        public void UpdateAlarmPanel()
        {
            // m_syncRoot keeps two pushes from running at the same time, so the changes of one
            // push are queued together. Each list lock is held only long enough to take a snapshot
            // with ToList. The dequeue loops below then run on those copies without blocking Add
            // or Remove calls.
            lock (m_syncRoot)
            {
                IEnumerable<Input> changedInputs;
                IEnumerable<CustomEvent> changedCustomEvents;
                IEnumerable<IntrusionArea> changedAreas;
                bool panelChanged;

                lock (m_inputs)
                {
                    changedInputs = m_inputs.Where(input => input.Changes.Any()).ToList();
                }

                lock (m_customEvents)
                {
                    // Every registered custom event must be a CustomEvent, or Cast throws
                    // InvalidCastException here and nothing is pushed.
                    changedCustomEvents = m_customEvents.Cast<CustomEvent>().Where(e => e.Changes.Any()).ToList();
                }

                lock (m_intrusionAreas)
                {
                    changedAreas = m_intrusionAreas.Where(area => area.Changes.Any()).ToList();
                }

                // This is read once, before any queue is drained. If a panel change arrives after
                // this point while the flag is false, it waits for the next call.
                panelChanged = Changes.Any();

                // Changes are queued in a fixed order: inputs, then custom events, then areas,
                // then the panel itself. That is also the order in which the processing thread
                // raises them. Every queued change must be a DdkEventArgs, or the cast throws.
                foreach (var input in changedInputs)
                {
                    var count = 0;
                    IChange change;
                    while (input.Changes.TryDequeue(out change))
                    {
                        OnEnqueueEvent(this, (DdkEventArgs)change);
                        count++;
                    }
                    TraceDebug(Identifier, string.Format("Pushed a total of {0} changes for input '{1}'", count, input.UniqueId));
                }

                foreach (var customEvent in changedCustomEvents)
                {
                    var count = 0;
                    IChange change;
                    while (customEvent.Changes.TryDequeue(out change))
                    {
                        ((ICustomEventChange)change).IntrusionUnitIdentifier = Identifier;
                        OnEnqueueEvent(this, (DdkEventArgs)change);
                        count++;
                    }
                    TraceDebug(Identifier, string.Format("Pushed a total of {0} changes for custom event '{1}'", count, customEvent.Name));
                }

                foreach (var area in changedAreas)
                {
                    var count = 0;
                    IChange change;
                    while (area.Changes.TryDequeue(out change))
                    {
                        OnEnqueueEvent(this, (DdkEventArgs)change);
                        count++;
                    }
                    TraceDebug(Identifier, string.Format("Pushed a total of {0} changes for area '{1}'", count, area.UniqueId));
                }

                if (panelChanged)
                {
                    var count = 0;
                    IChange change;
                    while (Changes.TryDequeue(out change))
                    {
                        OnEnqueueEvent(this, (DdkEventArgs)change);
                        count++;
                    }
                    TraceDebug(Identifier, string.Format("Pushed a total of {0} changes for alarm panel '{1}'", count, UniqueId));
                }
            }
        }
        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Raised when The AlarmPanel part of the CustomEventArgs occurs, in order to notify that something has changed within the intrusion unit.
        /// </summary>
        /// <param name="eventArgs">IntrusionUnitChangedEventArgs</param>
        protected void OnAlarmPanelChanged(IntrusionUnitChangedEventArgs eventArgs)
        {
            var alarmPanelChanged = AlarmPanelChanged;
            alarmPanelChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Occurs when the driver detected a new custom event in the intrusion unit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="CustomEventUpdatedEventArgs"/> instance containing the event data.</param>
        protected void OnCustomEventDiscovered(object sender, CustomEventUpdatedEventArgs eventArgs)
        {
            var customEventDiscovered = CustomEventDiscovered;
            customEventDiscovered?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Occurs when the driver detected a new custom event in the intrusion unit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="CustomEventUpdatedEventArgs"/> instance containing the event data.</param>
        protected void OnCustomEventUpdated(object sender, CustomEventUpdatedEventArgs eventArgs)
        {
            var customEventUpdated = CustomEventUpdated;
            customEventUpdated?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Occurs when the entity has been modified.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        protected void OnEntityChanged(CustomEventTargetEntityType entityType)
        {
            var entityChangedEvent = EntityChanged;
            entityChangedEvent?.Invoke(this, new EntityChangedEventArgs(entityType));
        }

        /// <summary>
        /// Called when [entity running state change requested].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EntityRunningStateChangeRequestedEventArgs"/> instance containing the event data.</param>
        protected void OnEntityRunningStateChangeRequested(object sender, EntityRunningStateChangeRequestedEventArgs eventArgs)
        {
            var entityRunningStateChangeRequested = EntityRunningStateChangeRequested;
            entityRunningStateChangeRequested?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Occurs when input kind of changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected void OnInputChanged(object sender, InputChangedEventArgs eventArgs)
        {
            var inputStateChanged = InputStateChanged;
            inputStateChanged?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Occurs when modifying input settings.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SettingsChangedEventArgs"/> instance containing the event data.</param>
        protected void OnInputSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // Input settings are traced and forwarded only when someone is listening. Otherwise
            // they are dropped.
            var temp = InputSettingsChanged;
            if (temp == null)
            {
                return;
            }

            TraceDebug(UniqueId, "ConfigurationPersistence: Saving input settings.");
            temp.Invoke(sender, e);
        }

        /// <summary>
        /// Occurs when the intrusion unit changed the input to area assignment.
        /// </summary>
        /// <param name="inputUniqueId">The input unique identifier.</param>
        /// <param name="sourceAreaUniqueId">The unique identifier of the source area.</param>
        /// <param name="destinationAreaUniqueId">The unique identifier of the destination area.</param>
        protected void OnInputReassigned(string inputUniqueId, string sourceAreaUniqueId, string destinationAreaUniqueId)
        {
            // An empty string means no area. A removal, for example, is reported with an empty
            // destination.
            var eventArgs = new InputUpdatedEventArgs
            {
                IntrusionUnitIdentifier = Identifier,
                UniqueId = UniqueId,
                Timestamp = DateTime.UtcNow,
                EventTypes = EventTypes.None,
                InputUniqueId = inputUniqueId,
                SourceAreaUniqueId = sourceAreaUniqueId,
                DestinationAreaUniqueId = destinationAreaUniqueId
            };

            // if offline logs already processed, then lets notify right away, otherwise let it in the queue.
            if (OfflineLogsProcessed)
            {
                OnInputUpdated(eventArgs);
                return;
            }
            OnEnqueueEvent(this, eventArgs);
        }

        /// <summary>
        /// Called when [input updated].
        /// </summary>
        /// <param name="ddkEventArgs">The <see cref="InputUpdatedEventArgs"/> instance containing the event data.</param>
        protected void OnInputUpdated(InputUpdatedEventArgs ddkEventArgs)
        {
            var inputUpdated = InputUpdated;
            inputUpdated?.Invoke(this, ddkEventArgs);
        }

        /// <summary>
        /// Occurs when an intrusion area state has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected void OnIntrusionAreaChanged(object sender, IntrusionAreaChangedEventArgs eventArgs)
        {
            var intrusionAreaStateChanged = IntrusionAreaStateChanged;
            intrusionAreaStateChanged?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Called when [intrusion area removed].
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        protected virtual void OnIntrusionAreaRemoved(string uniqueId)
        {
        }

        /// <summary>
        /// Occurs when intrusion area updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DdkEventArgs" /> instance containing the event data.</param>
        protected void OnIntrusionAreaUpdated(object sender, EventArgs e)
        {
            var intrusionAreaUpdate = IntrusionAreaUpdated;
            intrusionAreaUpdate?.Invoke(sender, e);
        }

        /// <summary>
        /// Occurs when the name of the alarm panel changes.
        /// </summary>
        protected virtual void OnNameChanged(string oldName, string newName)
        {
        }

        /// <summary>
        /// Occurs when [raise custom event].
        /// </summary>
        /// <param name="customEventId">The custom event unique id.</param>
        /// <param name="eventSource">The event source.</param>
        /// <param name="generatedUtcTime">The generated time.</param>
        protected void OnRaiseCustomEvent(Guid customEventId, object eventSource, DateTime generatedUtcTime)
        {
            var eventArgs = new CustomEventEventArgs()
            {
                IntrusionUnitIdentifier = Identifier,
                UniqueId = UniqueId,
                Timestamp = generatedUtcTime,
                EventId = customEventId,
                SourceEntity = eventSource,
                EventTypes = EventTypes.CustomEvent
            };
            OnEnqueueEvent(this, eventArgs);
        }

        /// <summary>
        /// Called when [unique identifier changed].
        /// </summary>
        /// <param name="oldId">The old unique identifier.</param>
        /// <param name="newId">The new unique identifier.</param>
        protected virtual void OnUniqueIdChanged(string oldId, string newId)
        {
            var uniqueIdChanged = UniqueIdChanged;
            uniqueIdChanged?.Invoke(this, new UniqueIdChangedEventArgs(oldId, newId, GetClassGuid()));
        }

        /// <summary>
        /// Forwards a custom event coming from the alarm panel.
        /// </summary>
        /// <param name="ddkEvent">The event.</param>
        protected void ForwardCustomEvent(Event ddkEvent)
        {
            object eventSource = null;
            // Only events whose EventTypes equals CustomEvent exactly are forwarded. For an area,
            // EntityName is matched against the area's unique id. The event is raised even when no
            // area matches, or when the entity type is neither panel nor area, and then its source
            // is null.
            if (ddkEvent.EventTypes == EventTypes.CustomEvent)
            {
                if (ddkEvent.EntityType == CustomEventTargetEntityType.AlarmPanel)
                {
                    eventSource = this;
                    m_lastModifiedUtcTime = ddkEvent.GeneratedTime;
                }
                else if (ddkEvent.EntityType == CustomEventTargetEntityType.IntrusionArea)
                {
                    var area = GetSpecificInstrusionArea(ddkEvent.EntityName);
                    eventSource = area;
                    if (area != null)
                    {
                        area.ChangeLastModifiedTimestamp(ddkEvent.GeneratedTime);
                    }
                }
                OnRaiseCustomEvent(ddkEvent.CustomEventId, eventSource, ddkEvent.GeneratedTime);
            }
        }

        /// <summary>
        /// Determines whether the configuration clashes with another panel.
        /// </summary>
        protected virtual bool IsConfigurationClashingProtected(AlarmPanel otherPanel)
        {
            return false;
        }

        /// <summary>
        /// Called when the creation of an intrusion area is requested.
        /// </summary>
        protected virtual IntrusionArea OnIntrusionAreaCreationRequested(string intrusionAreaUniqueId)
        {
            return null;
        }

        /// <summary>
        /// Occurs when modifying panel settings.
        /// </summary>
        /// <returns>True if the settings were forwarded.</returns>
        protected bool OnSettingsChanged(XElement settings)
        {
            // With no subscriber, nothing is persisted and false is returned, so the caller can
            // tell that the settings were not forwarded.
            var temp = SettingsChanged;
            if (temp == null)
            {
                return false;
            }

            TraceDebug(UniqueId, "ConfigurationPersistence: Saving panel settings.");
            temp.Invoke(this, new SettingsChangedEventArgs(settings));
            return true;
        }

        /// <summary>
        /// Removes a custom event from the alarm panel.
        /// </summary>
        protected void RemoveCustomEvent(ICustomEvent customEvent)
        {
            lock (m_customEvents)
            {
                // CustomEventRemoved is raised even when the event is not registered on this
                // panel, and the handlers run while the list lock is held.
                OnCustomEventRemoved(this, new CustomEventUpdatedEventArgs(customEvent.UniqueId, customEvent.Name, customEvent.TargetEntityType, Identifier));
                if (!m_customEvents.Contains(customEvent))
                {
                    return;
                }
                m_customEvents.Remove(customEvent);
            }
        }

        protected void SetAcFailure(AlarmPanelAcFailureState state, DateTime changeUtcTime)
        {
            if (ACFailure == state)
            {
                return;
            }
            var previousState = ACFailure;
            // The modified time moves forward only when the state actually changes. The change is
            // queued in Changes and is not raised until UpdateAlarmPanel pushes it.
            m_lastModifiedUtcTime = changeUtcTime;
            ACFailure = state;
            TraceDebug(Identifier, string.Format("Queuing AC failure state change for unit {0}. State={1}", UniqueId, ACFailure));
            QueueChange(IntrusionUnitAcFailureChange.Create(ACFailure, previousState, UniqueId, Identifier, m_lastModifiedUtcTime));
        }

        protected void SetAlarmPanelState(AlarmPanelOnlineState state, DateTime changeUtcTime)
        {
            // Repeating the current state is a no-op: no time update and no queued change.
            if (m_alarmPanelState == state)
            {
                return;
            }
            var previousState = m_alarmPanelState;
            m_lastModifiedUtcTime = changeUtcTime;
            m_alarmPanelState = state;
            TraceDebug(Identifier, string.Format("Queuing state change for unit {0}. State={1}", UniqueId, m_alarmPanelState));
            QueueChange(IntrusionUnitOnlineStateChange.Create(m_alarmPanelState, previousState, UniqueId, Identifier, m_lastModifiedUtcTime));
        }

        protected void SetBatteryFailure(AlarmPanelBatteryFailureState state, DateTime changeUtcTime)
        {
            if (BatteryFailure == state)
            {
                return;
            }
            var previousState = BatteryFailure;
            m_lastModifiedUtcTime = changeUtcTime;
            BatteryFailure = state;
            TraceDebug(Identifier, string.Format("Queuing Battery failure state change for unit {0}. State={1}", UniqueId, BatteryFailure));
            QueueChange(IntrusionUnitBatteryFailureChange.Create(BatteryFailure, previousState, UniqueId, Identifier, m_lastModifiedUtcTime));
        }

        protected void SetTamper(AlarmPanelTamperState state, DateTime changeUtcTime)
        {
            if (Tamper == state)
            {
                return;
            }
            var previousState = Tamper;
            m_lastModifiedUtcTime = changeUtcTime;
            Tamper = state;
            TraceDebug(Identifier, string.Format("Queuing Tamper state change for unit {0}. State={1}", UniqueId, Tamper));
            QueueChange(IntrusionUnitTamperChange.Create(Tamper, previousState, UniqueId, Identifier, m_lastModifiedUtcTime));
        }

        protected virtual void SubscribeInput(Input input)
        {
            input.SettingsChanged += OnInputSettingsChanged;
        }

        protected virtual void SubscribeIntrusionArea(IntrusionArea intrusionArea)
        {
            // Alarm-cancel, duress and capability events go through the ordered queue.
            // IntrusionAreaUpdated is forwarded at once on the area's thread.
            intrusionArea.AlarmCanceled += OnEnqueueEvent;
            intrusionArea.Duress += OnEnqueueEvent;
            intrusionArea.CapabilitiesChanged += OnEnqueueEvent;
            intrusionArea.IntrusionAreaUpdated += OnIntrusionAreaUpdated;
        }

        protected virtual void UnsubscribeInput(Input input)
        {
            input.SettingsChanged -= OnInputSettingsChanged;
        }

        protected virtual void UnsubscribeIntrusionArea(IntrusionArea intrusionArea)
        {
            intrusionArea.AlarmCanceled -= OnEnqueueEvent;
            intrusionArea.Duress -= OnEnqueueEvent;
            intrusionArea.CapabilitiesChanged -= OnEnqueueEvent;
            intrusionArea.IntrusionAreaUpdated -= OnIntrusionAreaUpdated;
        }

        protected internal void InvokeConnectionError(EventArgs e)
        {
            // IsInitialized is cleared before the handlers run, so they already see the panel as
            // uninitialized.
            IsInitialized = false;
            var temp = ConnectionError;
            temp?.Invoke(this, e);
        }
        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Occurs when a custom event has been removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="CustomEventUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnCustomEventRemoved(object sender, CustomEventUpdatedEventArgs eventArgs)
        {
            var customEventRemoved = CustomEventRemoved;
            customEventRemoved?.Invoke(sender, eventArgs);
        }

        private void OnDisposed()
        {
            var temp = Disposed;
            temp?.Invoke(this, new EventArgs());
        }

        private void OnEnqueueEvent(object sender, DdkEventArgs e)
        {
            // Once IsDisposed is set, new events are dropped silently. Events queued while
            // disposal is still running are thrown away by the queue clear in Dispose.
            if (m_eventsQueue == null || IsDisposed)
            {
                return;
            }

            lock (m_eventsQueue)
            {
                m_eventsQueue.Enqueue(e);
            }
            // The handle is set outside the queue lock. The consumer only needs to be woken after
            // the item is already in the queue.
            m_enqueueEvent.Set();
        }

        private void OnStartProcessingEvents()
        {
            var temp = StartProcessingEvents;
            temp?.Invoke(this, EventArgs.Empty);
        }

        private void OnStopProcessingEvents()
        {
            var temp = StopProcessingEvents;
            temp?.Invoke(this, EventArgs.Empty);
        }

        private void FireRaiseCustomEvent(CustomEventEventArgs e)
        {
            var temp = RaiseCustomEvent;
            temp?.Invoke(this, e);
        }

        private void InitializeProcessingQueue()
        {
            // At most one processing thread ever exists, and none is started once disposal has
            // begun. As a background thread, it does not keep the process alive.
            if (m_processingThread != null || m_disposingOrDisposed || IsDisposed)
            {
                return;
            }

            m_processingThread = new Thread(StartProcessingQueuedEvents)
            {
                Name = "[DDK] - Intrusion Unit Events Processing Queue",
                IsBackground = true
            };
            m_processingThread.Start();
        }

        private void InternalRemoveIntrusionArea(IntrusionArea area)
        {
            lock (m_intrusionAreas)
            {
                // A null area is ignored. This is what the id and guid overloads pass when no area
                // matches.
                if (area == null || !m_intrusionAreas.Contains(area))
                {
                    return;
                }

                // Handlers are detached first, so that removing the area's inputs does not queue
                // further area events. The inputs are copied with ToList because RemoveInput
                // changes the collection being walked.
                UnsubscribeIntrusionArea(area);
                foreach (var input in area.Inputs.ToList())
                {
                    area.RemoveInput(input);
                }
                m_intrusionAreas.Remove(area);
                // Subclasses receive only the unique id, and they are called before the area is
                // disposed.
                OnIntrusionAreaRemoved(area.UniqueId);
                area.Dispose();
            }
        }

        private void QueueChange(IChange change)
        {
            m_changes.Enqueue(change);
        }

        private void StartProcessingQueuedEvents()
        {
            do
            {
                // Both handles must be signalled before anything is raised: something has to be
                // queued, and the offline logs must have been processed. Until
                // OfflineLogsProcessed becomes true, every queued change is held back. Dispose
                // sets both handles so that this wait returns and the loop can see the disposing
                // flag and exit.
                WaitHandle.WaitAll(new WaitHandle[] { m_enqueueEvent, m_processedLogsEvent });
                if (!m_disposingOrDisposed)
                {
                    // The enqueue handle is reset only when the queue is found empty. A handle
                    // left signalled just costs one more pass that finds nothing to do.
                    bool queueEmpty;
                    lock (m_eventsQueue)
                    {
                        queueEmpty = m_eventsQueue.Count == 0;
                        if (queueEmpty)
                        {
                            m_enqueueEvent.Reset();
                        }
                    }
                    if (!queueEmpty)
                    {
                        OnStartProcessingEvents();
                        // The whole backlog is drained inside one Start/Stop pair. Listeners
                        // therefore see a single StartProcessingEvents before a batch and a single
                        // StopProcessingEvents after it, not one pair per event.
                        while (m_eventsQueue.Count > 0)
                        {
                            DdkEventArgs eventArgs;
                            lock (m_eventsQueue)
                            {
                                eventArgs = m_eventsQueue.Dequeue();
                            }

                            // Events are routed by their runtime type. Input and area events are
                            // sent with the entity looked up by the event's UniqueId as the
                            // sender, and that lookup gives null once the entity has been removed.
                            // An event of any other type is dequeued and dropped.
                            if (eventArgs is InputChangedEventArgs)
                            {
                                IInput input = GetSpecificInput(eventArgs.UniqueId);
                                OnInputChanged(input, eventArgs as InputChangedEventArgs);
                            }
                            else if (eventArgs is CustomEventEventArgs)
                            {
                                FireRaiseCustomEvent(eventArgs as CustomEventEventArgs);
                            }
                            else if (eventArgs is CustomEventUpdatedEventArgs)
                            {
                                var updatedEventArgs = eventArgs as CustomEventUpdatedEventArgs;
                                var updatedCustomEvent = GetSpecificCustomEvent(updatedEventArgs.CustomEventUniqueId);
                                OnCustomEventUpdated(updatedCustomEvent, updatedEventArgs);
                                if (updatedCustomEvent != null)
                                {
                                    AddCustomEvent(updatedCustomEvent);
                                }
                            }
                            else if (eventArgs is IntrusionAreaChangedEventArgs)
                            {
                                var area = GetSpecificInstrusionArea(eventArgs.UniqueId);
                                OnIntrusionAreaChanged(area, eventArgs as IntrusionAreaChangedEventArgs);
                            }
                            else if (eventArgs is IntrusionUnitChangedEventArgs)
                            {
                                OnAlarmPanelChanged(eventArgs as IntrusionUnitChangedEventArgs);
                            }
                            else if (eventArgs is InputUpdatedEventArgs)
                            {
                                OnInputUpdated(eventArgs as InputUpdatedEventArgs);
                            }
                        }
                        OnStopProcessingEvents();
                    }
                }
            } while (!m_disposingOrDisposed);
        }
        #endregion Private methods
    }
}
