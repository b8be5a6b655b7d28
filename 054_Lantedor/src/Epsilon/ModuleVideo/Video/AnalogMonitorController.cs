using Lantedor.Epsilon.Common.Interfaces.Alarms;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Nodebreaks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media;
using Lantedor.Media.Audio;
using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Platform.Interfaces.Commands;
using Lantedor.Platform.Interfaces.ExposedFeatures;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Legacy;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Synergis.Common.Interfaces.Routables;
using Lantedor.Synergis.Common.Interfaces.Routables.AlarmManagement;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.VideoManagement;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Controller for the Analog monitor tile content.
    /// </summary>
    public class AnalogMonitorController : IAnalogMonitorController, IWorkspaceExtension, IDisposable, ICommandManagerHandler
    {
        #region Fields

        private readonly Dispatcher m_dispatcher;
        private IAnalogMonitorContent m_analogMonitorContent;
        private StandAloneAudioPlayerProxy m_audioPlayer;
        private AudioRecorder m_audioRecorder;
        private bool m_initializingContents;
        private PtzCoordinatesManager m_ptzManager;
        private IVideoContent m_videoContent;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogMonitorController"/> class.
        /// </summary>
        public AnalogMonitorController()
        {
            // The dispatcher is captured from the creating thread; later invalidations and
            // routables are marshalled to it.
            m_dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when the state of the controller is updated, so that clients can
        /// update their references to the entities.
        /// </summary>
        public event EventHandler Updated;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the analog monitor entity.
        /// </summary>
        public Guid AnalogMonitor
        {
            // A null monitor content reads as Guid.Empty, which UpdateController treats as no
            // monitor.
            get => m_analogMonitorContent == null ? Guid.Empty : m_analogMonitorContent.AnalogMonitor;
            set
            {
                // An empty guid or a missing builder service sets the content to null, which
                // clears the tile.
                IAnalogMonitorContent content = null;

                //Build the analog monitor content
                if (value != Guid.Empty)
                {
                    ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                    if (tileContentBuilderService != null)
                    {
                        content = tileContentBuilderService.Build(value, ContentTypes.AnalogMonitor) as IAnalogMonitorContent;
                    }
                }

                AnalogMonitorContent = content;
            }
        }

        /// <summary>
        /// Gets or sets the analog monitor tile content.
        /// </summary>
        public IAnalogMonitorContent AnalogMonitorContent
        {
            get => m_analogMonitorContent;
            set
            {
                // Handlers are moved from the old content to the new one before the rebuild, so
                // events raised during the rebuild reach this controller.
                UnsubscribeAnalogMonitorContent();
                m_analogMonitorContent = value;
                SubscribeAnalogMonitorContent();
                UpdateController();
            }
        }

        /// <summary>
        /// Gets the connected alarm instance.
        /// </summary>
        public uint ConnectedAlarmInstance
        {
            get; private set;
        }

        /// <summary>
        /// Gets the connected alarm state.
        /// </summary>
        public AlarmState ConnectedAlarmState
        {
            get; private set;
        }

        /// <summary>
        /// Gets the connected entity.
        /// </summary>
        public Guid ConnectedEntity
        {
            get; private set;
        }

        /// <summary>
        /// Gets the currently displayed camera of a sequence or an alarm.
        /// </summary>
        public Guid CurrentCamera
        {
            get; private set;
        }

        /// <summary>
        /// Gets whether a sequence is displayed.
        /// </summary>
        public bool IsSequenceDisplayed => Proxy.EntityManager.GetEntity<IBOSequence>(ConnectedEntity) != null;

        /// <summary>
        /// Gets whether the sequence is running.
        /// </summary>
        public bool IsSequenceRunning
        {
            get; private set;
        }

        /// <summary>
        /// Gets the workspace associated with the analog monitor controller.
        /// </summary>
        public IWorkspace Workspace
        {
            get; private set;
        }

        /// <summary>
        /// Gets the network adapter binding.
        /// </summary>
        private PhysicalAddress Binding
        {
            get
            {
                // With no network options or an empty network card, binding falls back to
                // PhysicalAddress.None. A malformed address makes Parse throw, and the listen
                // handler turns that into a message box.
                string address = string.Empty;
                NetworkOption networkOptions = OptionsHelper.GetCurrentNetworkOptions(Workspace);
                if (networkOptions != null)
                {
                    address = networkOptions.NetworkCard;
                }

                PhysicalAddress physicalAddress = PhysicalAddress.None;
                if (!string.IsNullOrEmpty(address))
                {
                    physicalAddress = PhysicalAddress.Parse(address);
                }
                return physicalAddress;
            }
        }

        /// <summary>
        /// Gets the client network.
        /// </summary>
        private Guid Network
        {
            get
            {
                // With no network options, Guid.Empty is used as the client network when stream
                // addresses are chosen.
                Guid network = Guid.Empty;
                NetworkOption networkOptions = OptionsHelper.GetCurrentNetworkOptions(Workspace);
                if (networkOptions != null)
                {
                    network = networkOptions.ClientNetwork;
                }
                return network;
            }
        }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Disposes the analog monitor controller.
        /// </summary>
        public void Dispose()
        {
            if (Workspace != null)
            {
                Workspace.CommandManager.RemoveCommandHandler(this);
            }

            // Content and proxy handlers are removed before the audio and PTZ objects are
            // disposed, so no late event recreates them.
            UnsubscribeVideoContent();
            UnsubscribeAnalogMonitorContent();
            UnsubscribeProxyEvents();

            if (m_ptzManager != null)
            {
                //PTZ requests are done using the UserApplicationGuid, so we must dispose the manager to ensure no PTZ are left active when the analog monitor is disposed.
                m_ptzManager.Dispose();
                m_ptzManager = null;
            }

            if (m_audioRecorder != null)
            {
                m_audioRecorder.StopRecording();
                m_audioRecorder.Dispose();
                m_audioRecorder = null;
            }

            if (m_audioPlayer != null)
            {
                m_audioPlayer.Dispose();
                m_audioPlayer = null;
            }
        }

        /// <summary>
        /// Called when the current content changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnCurrentChanged(object sender, EventArgs e)
        {
            if (m_analogMonitorContent != null && m_analogMonitorContent.Current is IVideoContent videoContent)
            {
                SequenceSelectCamera(videoContent.Camera);
            }
        }

        /// <summary>
        /// Update camera state after entity invalidation
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Entity invalidated event args</param>
        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Invalidations can arrive off the UI thread; the handler re-posts itself to the
            // dispatcher that created the controller because the tile contents it touches belong
            // to that thread.
            if (m_dispatcher != null && !m_dispatcher.CheckAccess())
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                {
                    OnEntityInvalidated(sender, e);
                }));
                return;
            }

            // When the monitor or its camera is invalidated with one of our properties, update
            foreach (EventUpdateData update in e.Updates)
            {
                // Only the current-entity, sequence-running and Property0 flags on this monitor
                // trigger a full rebuild; other updates to the monitor are ignored. The return
                // stops processing the remaining updates in this batch, because the rebuild
                // already reads the latest state.
                if ((update.EntityGuid == AnalogMonitor) && ((((uint)update.ValidFlag & (uint)DynamicProperty.MonitoringSequenceCurrentEntity) == (uint)DynamicProperty.MonitoringSequenceCurrentEntity)
                    || (((uint)update.ValidFlag & (uint)DynamicProperty.MonitorSequenceRunning) == (uint)DynamicProperty.MonitorSequenceRunning)
                    || (((uint)update.ValidFlag & (uint)DynamicProperty.Property0) == (uint)DynamicProperty.Property0)))
                {
                    UpdateController();
                    return;
                }

                // Camera updates are matched against the video content, which may be the current
                // camera of a sequence rather than ConnectedEntity.
                if (m_videoContent != null && update.EntityGuid == m_videoContent.Camera)
                {
                    if (((uint)update.ValidFlag & (uint)DynamicProperty.CameraHasBegunToRecord) == (uint)DynamicProperty.CameraHasBegunToRecord)
                    {
                        //If the camera has start or stop to record update its state
                        UpdateRecordingState();
                        UpdatePtzLockState();
                    }

                    if (((uint)update.ValidFlag & (uint)DynamicProperty.RunningState) == (uint)DynamicProperty.RunningState)
                    {
                        //If the camera change its state update the audio buttons so we won't try to connect to a stopped camera.
                        UpdateRunningState();
                        UpdateAudio();
                    }
                }
            }
        }

        /// <summary>
        /// Called when the is listening state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnIsListeningChanged(object sender, EventArgs e)
        {
            try
            {
                // The old player is always disposed first, so turning listening off, or turning it
                // on for a camera with no incoming audio, leaves no player.
                if (m_audioPlayer != null)
                {
                    m_audioPlayer.Dispose();
                    m_audioPlayer = null;
                }

                if (m_videoContent is IAudioContent audioContent)
                {
                    if (audioContent.IsListening)
                    {
                        IBOCamera boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);

                        if (boCamera != null && boCamera.AudioStreamIn != Guid.Empty)
                        {
                            //Request listen on the camera should be done using the client network.
                            MediaPlayerConfiguration configuration = new MediaPlayerConfiguration(new DecodingPipelineConfiguration(), boCamera.EntityGuid, Proxy, null)
                            {
                                //We receive audio only using TCP
                                NetworkTransport = Lantedor.Media.Events.NetworkTransport.TCP,
                                NetworkAdapterBinding = this.Binding,
                            };

                            // Override potential video unit streams
                            configuration.Streams.OverrideWith(boCamera.GetStreams(Network, Synergis.Common.Enumerations.StreamUsage.Client));

                            m_audioPlayer = new StandAloneAudioPlayerProxy(configuration);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when the is talking state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnIsTalkingChanged(object sender, EventArgs e)
        {
            try
            {
                // The recorder is always stopped and disposed first, so toggling talk off leaves
                // no recorder and toggling it on starts a new one.
                if (m_audioRecorder != null)
                {
                    m_audioRecorder.StopRecording();
                    m_audioRecorder.Dispose();
                    m_audioRecorder = null;
                }

                if (m_videoContent is IAudioContent audioContent)
                {
                    if (audioContent.IsTalking)
                    {
                        IBOCamera boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);

                        if (boCamera != null && boCamera.AudioStreamOut != Guid.Empty)
                        {
                            m_audioRecorder = new AudioRecorder();
                            string audioOut = boCamera.GetStreams(Network).Get(StreamingType.AudioOut, StreamingMode.Client).FirstOrDefault();
                            // Recording starts only if initialization succeeds; otherwise the
                            // recorder object is kept but stays idle until the next toggle or
                            // rebuild.
                            if (m_audioRecorder.Initialize(m_videoContent.Camera, audioOut, boCamera.Name, Proxy))
                            {
                                m_audioRecorder.StartRecording();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when the next content is requested.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnNextContent(object sender, EventArgs e)
        {
            SequenceNext();
        }

        /// <summary>
        /// Called when the previous content is requested.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnPreviousContent(object sender, EventArgs e)
        {
            SequencePrevious();
        }

        /// <summary>
        /// Called when a routable is received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutableReceivedEventArgs"/>.</param>
        private void OnRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            // Routables can arrive off the UI thread; the handler re-posts itself so the message
            // box and the content rebuild run on the controller's dispatcher.
            if (m_dispatcher != null && !m_dispatcher.CheckAccess())
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, (System.Action)(() =>
                {
                    OnRoutableReceived(sender, e);
                }));
                return;
            }

            if (e.Routable != null && e.Routable.RoutableType == Synergis.Routables.RoutableType.ResponseAction)
            {
                Synergis.Routables.Actions.Action actionToPerform = e.Routable as Synergis.Routables.Actions.Action;
                if (actionToPerform != null && actionToPerform.ActionType == ActionType.DisplayOnAnalogMonitorResponse)
                {
                    DisplayOnAnalogMonitorResponseAction response = actionToPerform as DisplayOnAnalogMonitorResponseAction;
                    // Responses for other monitors are also received here, so only those whose
                    // result matches this monitor are shown.
                    if (response != null && response.Result.Guid == AnalogMonitor)
                    {
                        DisplayResponse(response);
                        UpdateController();
                    }
                }
            }
        }

        /// <summary>
        /// Called when sequencing should start.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnStartSequencing(object sender, EventArgs e)
        {
            SequencePlay();
        }

        /// <summary>
        /// Called when sequencing should stop.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnStopSequencing(object sender, EventArgs e)
        {
            SequencePause();
        }

        /// <summary>
        /// Called when a ptz command is requested from the video content.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PTZCommandEventArgs"/>.</param>
        private void OnVideoContentPTZCommand(object sender, PTZCommandEventArgs e)
        {
            //Forward the event to the ptz manager
            ControlPtz(ToPTZCommand(e.PTZCommand), e.Arg1, e.Arg2);
        }

        /// <summary>
        /// Determines if the remote execution can possibly be executed on the monitor.
        /// </summary>
        /// <param name="monitorId">The unique id of the monitor.</param>
        /// <returns>``true`` if the remote execution can possibly be performed.</returns>
        public bool CanExecuteRemoteCommand(int monitorId)
        {
            return Proxy != null && Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(monitorId, EntityType.AnalogMonitor, true) != null;
        }

        /// <summary>
        /// Connects the monitor to the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void Connect(Guid entity)
        {
            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null)
            {
                // The monitor change is requested first and then logged; the log does not wait for
                // the result, so a failure reported later through a DisplayOnAnalogMonitorResponse
                // is still logged as a connection.
                monitor.DisplayOnMonitor(entity);
                LogConnection(entity);
            }
        }

        /// <summary>
        /// Controls the ptz.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="arg1">The first parameter.</param>
        /// <param name="arg2">The second parameter.</param>
        public void ControlPtz(PtzCommandType commandType, int arg1, int arg2)
        {
            if (m_ptzManager != null)
            {
                m_ptzManager.ControlPtz(commandType, arg1, arg2);
            }
        }

        /// <summary>
        /// Disconnects the analog monitor.
        /// </summary>
        public void Disconnect()
        {
            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null)
            {
                // The disconnection is logged before removal, because the log reads
                // ConnectedEntity, which would be cleared once the monitor reports the removal.
                LogDisconnection();
                monitor.RemoveFromMonitor();
            }
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="ExecuteCommandEventArgs"/> instance containing the event data.</param>
        public void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Sending the entity that is already connected, or one that is not a camera or a
            // sequence, removes what the monitor shows; this makes the command act as a toggle.
            if (command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.DisplayEntity)
            {
                // We want to allow to route onto the tile only cameras or sequences
                IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>((int)args.Parameter, true);
                if (boEntity != null && (boEntity.Type == EntityType.Camera || boEntity.Type == EntityType.Sequence))
                {
                    if (boEntity.EntityGuid != ConnectedEntity)
                    {
                        Connect(boEntity.EntityGuid);
                        return;
                    }
                }
                Disconnect();
                return;
            }
            else if (command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.DisplaySequence)
            {
                // Same toggle rule as DisplayEntity: the sequence already shown, or an unknown id,
                // disconnects the monitor.
                IBOSequence boSequence = Proxy.EntityManager.GetEntity<IBOSequence>((int)args.Parameter, EntityType.Sequence, true);
                if (boSequence != null && boSequence.EntityGuid != ConnectedEntity)
                {
                    Connect(boSequence.EntityGuid);
                    return;
                }
                Disconnect();
                return;
            }
            else if (command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.ToggleStartStopCycling
                || command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.StopCycling)
            {
                if (IsSequenceRunning || command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.StopCycling)
                {
                    SequencePause();
                }
                else
                {
                    SequencePlay();
                }
            }
            else if (command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.GotoNextContentInCycle)
            {
                SequenceNext();
            }
            else if (command.Id == Epsilon.Common.Interfaces.Commands.WorkspaceCommands.GotoPrevContentInCycle)
            {
                SequencePrevious();
            }
            else if (m_analogMonitorContent != null && m_analogMonitorContent.SourceContent != null)
            {
                m_analogMonitorContent.SourceContent.ExecuteCommand(command, args);
                if (!args.Handled)
                {
                    command.Execute(args);
                }
            }
            else if (m_analogMonitorContent != null && m_analogMonitorContent.Current != null)
            {
                m_analogMonitorContent.Current.ExecuteCommand(command, args);
                if (!args.Handled)
                {
                    command.Execute(args);
                }
            }
        }

        /// <summary>
        /// Executes the remote command.
        /// </summary>
        /// <param name="monitorId">The monitor id of the entity executing the command.</param>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="ExecuteCommandEventArgs"/> instance containing the event data.</param>
        /// <param name="log">The log output.</param>
        public void ExecuteRemoteCommand(int monitorId, IWorkspaceCommand command, ExecuteCommandEventArgs args, out string log)
        {
            log = string.Empty;

            //Look for the monitor
            if (Proxy != null)
            {
                IBOAnalogMonitor analogMonitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(monitorId, EntityType.AnalogMonitor, true);
                if (analogMonitor != null)
                {
                    //We have the monitor:
                    //1- Execute the new command
                    //2- Report it in the log output
                    ExecuteCommand(command, args);
                    // The log stays empty when the proxy is missing or the monitor id is unknown,
                    // which lets the caller tell that nothing ran.
                    log = string.Format("SendRemoteCommand >> \"{0} {1}\" fired on monitor {2}.", command.Name, args.Parameter, analogMonitor.LogicalID);
                }
            }
        }

        /// <summary>
        /// Initializes the analog monitor controller.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Only the first call takes effect; later calls keep the first workspace and do not
            // subscribe a second time.
            if (Workspace != null)
            {
                return;
            }

            Workspace = (IWorkspace)workspace;

            Proxy = Workspace.Proxy;
            SubscribeProxyEvents();

            Workspace.CommandManager.AddCommandHandler(this);
        }

        /// <summary>
        /// Plays the next sequence step.
        /// </summary>
        public void SequenceNext()
        {
            if (m_initializingContents)
            {
                return;
            }

            // All sequence commands are sent only when the monitor exists and a sequence is
            // connected; otherwise they are silently dropped.
            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null && IsSequenceDisplayed)
            {
                monitor.NextCameraSequenceOnMonitor();
            }
        }

        /// <summary>
        /// Pauses the current sequence.
        /// </summary>
        public void SequencePause()
        {
            if (m_initializingContents)
            {
                return;
            }

            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null && IsSequenceDisplayed)
            {
                monitor.PauseSequenceOnMonitor();
            }
        }

        /// <summary>
        /// Resumes playing the current sequence.
        /// </summary>
        public void SequencePlay()
        {
            if (m_initializingContents)
            {
                return;
            }

            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null && IsSequenceDisplayed)
            {
                monitor.PlaySequenceOnMonitor();
            }
        }

        /// <summary>
        /// Plays the previous sequence step.
        /// </summary>
        public void SequencePrevious()
        {
            if (m_initializingContents)
            {
                return;
            }

            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null && IsSequenceDisplayed)
            {
                monitor.PreviousCameraSequenceOnMonitor();
            }
        }

        /// <summary>
        /// Sets the current camera being displayed from the current sequence.
        /// </summary>
        /// <param name="camera">The camera.</param>
        public void SequenceSelectCamera(Guid camera)
        {
            if (m_initializingContents)
            {
                return;
            }

            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (monitor != null && IsSequenceDisplayed)
            {
                monitor.SelectCameraFromSequenceOnMonitor(camera);
            }
        }

        /// <summary>
        /// Updates the command context.
        /// </summary>
        /// <param name="context">The context to update.</param>
        public void UpdateCommandContext(ICommandManagerContext context)
        {
            //Parse the AnalogMonitor
            var analogMonitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(context.Monitor, EntityType.AnalogMonitor, true);
            // Setting AnalogMonitor rebuilds the whole tile content on every context update, even
            // when the id has not changed.
            AnalogMonitor = analogMonitor?.EntityGuid ?? Guid.Empty;

            //Parse the Entity
            var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(ConnectedEntity);
            if (boEntity != null)
            {
                // An entity with no logical id is reported as 0.
                context.Entity = boEntity.LogicalID.GetValueOrDefault();
                context.EntityType = boEntity.Type;
            }
        }

        /// <summary>
        /// Converts the PTZ command to hardware specific PTZ command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>The setting commands.</returns>
        private static PtzCommandType ToPTZCommand(VideoPTZCommand command)
        {
            // An unmatched or unnamed command falls back to the default PtzCommandType value. The
            // mapping is by enum member name, so both enums must keep matching names.
            PtzCommandType ptzCommand = default;

            string value = Enum.GetName(typeof(VideoPTZCommand), command);
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    ptzCommand = (PtzCommandType)Enum.Parse(typeof(PtzCommandType), value);
                }
                catch (ArgumentException e)
                {
                    EmoMessageBox.ShowException(e);
                }
            }
            return ptzCommand;
        }

        /// <summary>
        /// Builds the alarm content.
        /// </summary>
        /// <param name="boAlarm">The current alarm.</param>
        private void BuildAlarmContent(IBOAlarm boAlarm)
        {
            if (m_analogMonitorContent == null)
            {
                return;
            }

            //Clear alarm content before merging new alarm
            m_analogMonitorContent.SourceContent = null;

            if (boAlarm != null)
            {
                ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                if (tileContentBuilderService != null)
                {
                    // The alarm is acknowledged with the PlayOnMonitor reason, and the instance
                    // and state come from the monitor values read in UpdateController.
                    AlarmItem alarmItem = new AlarmItem((int)ConnectedAlarmInstance, boAlarm.EntityGuid, AckReason.PlayOnMonitor, ConnectedAlarmState);
                    ITileContentGroup alarmContents = tileContentBuilderService.Build(alarmItem, ContentTypes.Alarm);

                    m_analogMonitorContent.SourceContent = alarmContents as IEntityContentGroup;
                }
            }
        }

        /// <summary>
        /// Builds the source contents.
        /// </summary>
        /// <param name="boLastSequence">The last displayed sequence.</param>
        /// <param name="boSequence">The current displayed sequence.</param>
        private void BuildSequenceContent(IBOSequence boLastSequence, IBOSequence boSequence)
        {
            if (m_analogMonitorContent == null)
            {
                return;
            }

            // Comparing by entity guid lets a rebuild of the same sequence keep its existing
            // sub-contents and only refresh the sequencing flag, which preserves the IVideoContent
            // instances that BuildVideoContent looks up.
            if (boLastSequence != null && boSequence != null && boLastSequence.EntityGuid == boSequence.EntityGuid)
            {
                // If it is the same sequence as the previous one, just update the sequencing properties.
                m_analogMonitorContent.SequencingStarted = IsSequenceRunning;
            }
            else
            {
                m_analogMonitorContent.ClearSubContents();

                //Setup sequence content
                if (boSequence != null)
                {
                    ISequenceContent content = SequenceContent.Build(Workspace, boSequence.EntityGuid);
                    foreach (ITileContent subContent in content.Contents)
                    {
                        IVideoContent camera = subContent as IVideoContent;
                        if (camera != null)
                        {
                            camera.CanDisplayVideo = false; //We don't want to display the video in the sequence, there will be a special video content for all the cameras display
                            m_analogMonitorContent.Merge(camera);
                        }
                    }
                    m_analogMonitorContent.SequencingStarted = IsSequenceRunning;
                }
                else
                {
                    // With no sequence the tile still gets one empty sub-content rather than none.
                    m_analogMonitorContent.AddEmptySubContent();
                }
            }
        }

        /// <summary>
        /// Builds the video contents.
        /// </summary>
        /// <param name="boSequence">The current displayed sequence.</param>
        /// <param name="boCamera">The current displayed camera.</param>
        private void BuildVideoContent(IBOSequence boSequence, IBOCamera boCamera)
        {
            // Audio and the old video subscriptions are always torn down first, even when the
            // monitor content is null, so no talk or listen session outlives a change of camera.
            if (m_audioRecorder != null)
            {
                m_audioRecorder.StopRecording();
                m_audioRecorder.Dispose();
                m_audioRecorder = null;
            }

            if (m_audioPlayer != null)
            {
                m_audioPlayer.Dispose();
                m_audioPlayer = null;
            }

            if (m_videoContent != null)
            {
                UnsubscribeVideoContent();
                m_videoContent = null;
            }

            if (m_analogMonitorContent == null)
            {
                return;
            }

            // For a sequence the camera content is reused from the sub-contents merged by
            // BuildSequenceContent instead of being built again; if no sub-content matches the
            // camera, m_videoContent stays null and Current is cleared.
            if (boSequence != null && boCamera != null)
            {
                //When we have a sequence that is already active, get back our IVideoContent from the Active Sequence.
                //This is to ensure that we have the exact same instance of IVideoContent as the Sequence
                foreach (ITileContent content in m_analogMonitorContent.Contents)
                {
                    IVideoContent camera = content as IVideoContent;
                    if (camera != null && camera.Camera == boCamera.EntityGuid)
                    {
                        m_videoContent = camera;
                        break;
                    }
                }
            }
            else if (boCamera != null)
            {
                ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                if (tileContentBuilderService != null)
                {
                    //Build the camera content
                    ITileContentGroup content = tileContentBuilderService.Build(boCamera.EntityGuid, ContentTypes.AnalogMonitor);
                    if (content != null && content.Contents.Count > 0)
                    {
                        m_videoContent = content.Contents[0] as IVideoContent;
                        if (m_videoContent != null)
                        {
                            // The tile only mirrors the physical monitor, so the camera content is
                            // shown without a video stream.
                            m_videoContent.CanDisplayVideo = false;
                            m_analogMonitorContent.ClearSubContents();
                            m_analogMonitorContent.Merge(m_videoContent);
                        }
                    }
                }
            }
            // Current is cleared first so that, when no video content is found, the tile does not
            // keep pointing at the previous camera.
            m_analogMonitorContent.Current = null; // If no video content found, clear the current to avoid a call for nothing.

            // Update the video content depending on the current camera
            if (m_videoContent != null)
            {
                // Subscribing happens after Current is set; events raised while it is being
                // assigned are not handled by this controller.
                m_analogMonitorContent.Current = m_videoContent;
                SubscribeVideoContent();
                UpdateRunningState();
                UpdateRecordingState();
                UpdatePtzLockState();
                UpdateAudio();
            }
        }

        /// <summary>
        /// Displays the response.
        /// </summary>
        /// <param name="response">The response.</param>
        private void DisplayResponse(DisplayOnAnalogMonitorResponseAction response)
        {
            EmoMessageBox.Show(TLanguage.GetString(1307), TLanguage.GetString(response.Result.ResourceId), TLanguage.GetString(19), EmoMessageBoxImage.Warning, new TimeSpan(0, 0, 10));
        }

        /// <summary>
        /// Logs the connection.
        /// </summary>
        /// <param name="entity">The identifier of the entity being connected to the monitor.</param>
        private void LogConnection(Guid entity)
        {
            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            IBOEntity connectedEntity = Proxy.EntityManager.GetEntity<IBOEntity>(entity);
            if (monitor == null || connectedEntity == null)
            {
                return;
            }

            IBOSystemConfiguration config = Proxy.EntityManager.SystemConfiguration;
            if (config == null || !config.IsEnabledAuditLog(ActivityType.DisplayOnMonitor))
            {
                return;
            }

            List<string> descHelperParams = new List<string>();
            descHelperParams.Add(connectedEntity.Name);
            descHelperParams.Add(monitor.Name);

            // The same description helper id is used for both connection and disconnection
            // entries; only the activity type tells them apart.
            IDescriptionHelper helper = Proxy.EventManager.BuildDescriptionHelper(descHelperParams, 585);
            if (helper == null)
            {
                return;
            }

            Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo.ActivityTrailInfo activityInfo =
                ActionsHelper.BuildActivityTrailInfo(Proxy, ActivityType.DisplayOnMonitor, monitor.EntityGuid, helper);
            if (activityInfo != null)
            {
                Synergis.Routables.Actions.Action requestAction = ActionsHelper.CreateActionInsertActivityTrails(Proxy, activityInfo);

                Proxy.EventManager.SendAction(requestAction);
            }
        }

        /// <summary>
        /// Logs the disconnection.
        /// </summary>
        private void LogDisconnection()
        {
            IBOAnalogMonitor monitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            IBOEntity lastEntity = Proxy.EntityManager.GetEntity<IBOEntity>(ConnectedEntity);

            if (monitor == null || lastEntity == null)
            {
                return;
            }

            IBOSystemConfiguration config = Proxy.EntityManager.SystemConfiguration;
            if (config == null || !config.IsEnabledAuditLog(ActivityType.RemoveFromMonitor))
            {
                return;
            }

            List<string> descHelperParams = new List<string>();
            descHelperParams.Add(lastEntity.Name);
            descHelperParams.Add(monitor.Name);

            IDescriptionHelper helper = Proxy.EventManager.BuildDescriptionHelper(descHelperParams, 585);
            if (helper == null)
            {
                return;
            }

            Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo.ActivityTrailInfo activityInfo =
                ActionsHelper.BuildActivityTrailInfo(Proxy, ActivityType.RemoveFromMonitor, monitor.EntityGuid, helper);
            if (activityInfo != null)
            {
                Synergis.Routables.Actions.Action requestAction = ActionsHelper.CreateActionInsertActivityTrails(Proxy, activityInfo);

                Proxy.EventManager.SendAction(requestAction);
            }
        }

        /// <summary>
        /// Subscribes to the analog monitor content events.
        /// </summary>
        private void SubscribeAnalogMonitorContent()
        {
            if (m_analogMonitorContent != null)
            {
                m_analogMonitorContent.CurrentChanged += OnCurrentChanged;
                m_analogMonitorContent.StartSequencingEvent += OnStartSequencing;
                m_analogMonitorContent.StopSequencingEvent += OnStopSequencing;
                m_analogMonitorContent.NextContentEvent += OnNextContent;
                m_analogMonitorContent.PreviousContentEvent += OnPreviousContent;
            }
        }

        /// <summary>
        /// Subscribes to the proxy specific events.
        /// </summary>
        private void SubscribeProxyEvents()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
                Proxy.RoutableReceived += OnRoutableReceived;
            }
        }

        /// <summary>
        /// Subscribes to the video content events.
        /// </summary>
        private void SubscribeVideoContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.PTZCommand += OnVideoContentPTZCommand;

                if (m_videoContent is IAudioContent audioContent)
                {
                    audioContent.IsListeningChanged += OnIsListeningChanged;
                    audioContent.IsTalkingChanged += OnIsTalkingChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the analog monitor content events.
        /// </summary>
        private void UnsubscribeAnalogMonitorContent()
        {
            if (m_analogMonitorContent != null)
            {
                m_analogMonitorContent.CurrentChanged -= OnCurrentChanged;
                m_analogMonitorContent.StartSequencingEvent -= OnStartSequencing;
                m_analogMonitorContent.StopSequencingEvent -= OnStopSequencing;
                m_analogMonitorContent.NextContentEvent -= OnNextContent;
                m_analogMonitorContent.PreviousContentEvent -= OnPreviousContent;
            }
        }

        /// <summary>
        /// Unsubscribes from the proxy specific events.
        /// </summary>
        private void UnsubscribeProxyEvents()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                Proxy.RoutableReceived -= OnRoutableReceived;
            }
        }

        /// <summary>
        /// Unsubscribes from the video content events.
        /// </summary>
        private void UnsubscribeVideoContent()
        {
            if (m_videoContent != null)
            {
                m_videoContent.PTZCommand -= OnVideoContentPTZCommand;

                if (m_videoContent is IAudioContent audioContent)
                {
                    audioContent.IsListeningChanged -= OnIsListeningChanged;
                    audioContent.IsTalkingChanged -= OnIsTalkingChanged;
                }
            }
        }

        /// <summary>
        /// Updates the audio.
        /// </summary>
        private void UpdateAudio()
        {
            if (m_videoContent is IAudioContent audioContent)
            {
                IBOCamera camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);
                if (camera != null)
                {
                    // Talk and listen are only offered while the camera is running and has the
                    // matching audio stream, so no audio connection is tried against a stopped
                    // camera.
                    audioContent.CanTalk = m_videoContent.CanUseAudio && camera.AudioStreamOut != Guid.Empty && camera.Running;
                    audioContent.CanListen = m_videoContent.CanUseAudio && camera.AudioStreamIn != Guid.Empty && camera.Running;
                }
            }
        }

        /// <summary>
        /// Updates the controller.
        /// </summary>
        private void UpdateController()
        {
            IBOAlarm boAlarm = null;
            IBOCamera boCameraToDisplay = null;
            IBOSequence boSequenceToDisplay = null;

            // The previous sequence and camera are read from ConnectedEntity and CurrentCamera
            // before they are overwritten below; BuildSequenceContent and UpdatePtzManager compare
            // old against new to decide whether to rebuild.
            IBOSequence boLastSequence = Proxy.EntityManager.GetEntity<IBOSequence>(ConnectedEntity);
            IBOCamera boLastCamera = Proxy.EntityManager.GetEntity<IBOCamera>(CurrentCamera);

            IBOAnalogMonitor boAnalogMonitor = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor);
            if (boAnalogMonitor != null)
            {
                //If an alarm is connected, connected entity is the alarm
                //If no alarm is connected, connected entity is the camera or the sequence
                ConnectedEntity = boAnalogMonitor.ConnectedAlarmId != Guid.Empty ? boAnalogMonitor.ConnectedAlarmId : boAnalogMonitor.ConnectedEntity;
                if (ConnectedEntity != Guid.Empty)
                {
                    // Only one of these lookups is expected to return an entity, since each asks
                    // for a different entity type under the same id.
                    boCameraToDisplay = Proxy.EntityManager.GetEntity<IBOCamera>(ConnectedEntity);
                    boSequenceToDisplay = Proxy.EntityManager.GetEntity<IBOSequence>(ConnectedEntity);
                    boAlarm = Proxy.EntityManager.GetEntity<IBOAlarm>(ConnectedEntity);
                }

                // If the driving entity is a sequence or an alarm then the displayed guid will be in the monitoring currect property
                // Otherwise, we can directly set the connected entity as the current camera
                if (boSequenceToDisplay != null || boAlarm != null)
                {
                    // For a sequence or an alarm the shown camera comes from the monitor's
                    // current-entity property, so this replaces any camera found above.
                    CurrentCamera = boAnalogMonitor.ConnectedSequenceCurrentEntity;
                    boCameraToDisplay = Proxy.EntityManager.GetEntity<IBOCamera>(CurrentCamera);
                }
                else
                {
                    // A directly connected camera is itself the current camera; with no camera
                    // connected, CurrentCamera is empty.
                    CurrentCamera = boCameraToDisplay != null ? boCameraToDisplay.EntityGuid : Guid.Empty;
                }

                ConnectedAlarmInstance = boAnalogMonitor.ConnectedAlarmInstance;
                ConnectedAlarmState = boAnalogMonitor.ConnectedAlarmState;
                IsSequenceRunning = boAnalogMonitor.IsSequenceRunning;
            }
            else
            {
                ConnectedEntity = Guid.Empty;
                CurrentCamera = Guid.Empty;
                ConnectedAlarmInstance = 0;
                ConnectedAlarmState = AlarmState.Unspecified;
                // With no monitor entity the sequence is reported as running, so the tile's
                // sequencing state defaults to started rather than paused.
                IsSequenceRunning = true;
            }

            //We don't want to respond to any analog monitor content changes while initializing the monitor content
            m_initializingContents = true;

            //Refresh alarm content
            BuildAlarmContent(boAlarm);

            //Refresh sequence content
            BuildSequenceContent(boLastSequence, boSequenceToDisplay);

            //Refresh camera content
            BuildVideoContent(boSequenceToDisplay, boCameraToDisplay);

            // Cleared before UpdatePtzManager and the Updated event so that handlers reacting to
            // Updated can issue sequence commands again.
            m_initializingContents = false;

            //If the current camera has changed update the ptz manager
            UpdatePtzManager(boLastCamera, boCameraToDisplay);

            if (Updated != null)
            {
                //Raise the controller updated event
                Updated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates the ptz lock state.
        /// </summary>
        private void UpdatePtzLockState()
        {
            if (m_videoContent != null)
            {
                IBOCamera boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);
                if (boCamera != null)
                {
                    //Update the ptz lock state
                    m_videoContent.IsPtzLocked = boCamera.LockState != Synergis.Common.Enumerations.PtzLockState.Unlocked;
                    m_videoContent.PtzLockOwner = boCamera.LockingUserId;
                    m_videoContent.PtzLockOwnerApp = boCamera.LockingUserAppId;
                }
            }
        }

        /// <summary>
        /// Updates the ptz manager.
        /// </summary>
        /// <param name="boLastCamera">The last camera.</param>
        /// <param name="boCamera">The camera.</param>
        private void UpdatePtzManager(IBOCamera boLastCamera, IBOCamera boCamera)
        {
            //If the camera is a ptz camera
            bool isPtz = boCamera != null && boCamera.IsPtz;

            Guid lastCamera = boLastCamera != null ? boLastCamera.EntityGuid : Guid.Empty;
            Guid camera = boCamera != null ? boCamera.EntityGuid : Guid.Empty;

            // The manager is recreated only when the camera changes to a different PTZ camera; a
            // rebuild for the same camera keeps the existing manager and any control in progress.
            if (isPtz && camera != lastCamera)
            {
                //Dispose my monitor ptz manager
                if (m_ptzManager != null)
                {
                    m_ptzManager.Dispose();
                    m_ptzManager = null;
                }

                //Ptz requests should be done using the UserApplicationGuid

                string ptzStream = boCamera.GetStreams(Network).Get(StreamingType.Ptz, StreamingMode.Proxy).FirstOrDefault();

                // The current user guid is configured as the application guid and the application
                // guid as the user application guid; Dispose relies on the manager so that no PTZ
                // control made under these ids is left active.
                m_ptzManager = new PtzCoordinatesManager(null);
                m_ptzManager.Initialize(camera, ptzStream, Lantedor.Media.Events.ReceivingMode.None, boCamera.Name, Proxy);
                m_ptzManager.ConfigureAdditionalParameter(MediaPlayerConfigurationParam.ApplicationGuid.ToString(), Proxy.CurrentUserGuid);
                m_ptzManager.ConfigureAdditionalParameter(MediaPlayerConfigurationParam.UserApplicationGuid.ToString(), Proxy.ApplicationGuid);
            }
            else if (!isPtz && m_ptzManager != null)
            {
                //Dispose my monitor ptz manager
                m_ptzManager.Dispose();
                m_ptzManager = null;
            }
        }

        /// <summary>
        /// Updates the recording state.
        /// </summary>
        private void UpdateRecordingState()
        {
            if (m_videoContent != null)
            {
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);
                if (camera != null)
                {
                    m_videoContent.Recording = camera.RecordingState;
                }
            }
        }

        /// <summary>
        /// Updates the running state.
        /// </summary>
        private void UpdateRunningState()
        {
            if (m_videoContent != null)
            {
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);
                if (camera != null)
                {
                    m_videoContent.IsRunning = camera.Running;
                }
            }
        }

        #endregion Methods
    }
}
