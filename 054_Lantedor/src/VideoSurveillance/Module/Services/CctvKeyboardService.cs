/*
 * Connects a hardware CCTV keyboard to the workspace. It picks a keyboard protocol and creates the
 * keyboard bridge, either in this process or as a separately hosted service, then connects the
 * protocol to that bridge. Matrix and PTZ commands raised by the bridge are handed to the
 * dispatcher and become workspace commands, routed actions sent through the proxy's event manager,
 * or PTZ control calls. Shared fields hold the selected monitor, tile and content logical IDs;
 * OnSelectMonitor and UpdateTileContext write them and the command handlers read them. Initialize
 * must run first, because nearly every path dereferences the workspace. Connecting takes a license
 * unit, which disconnecting or a protocol drop gives back.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Lantedor.Configuration;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common;
using Lantedor.Epsilon.Common.Commands;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Configuration;
using Lantedor.Epsilon.Configuration.Options;
using Lantedor.Epsilon.Configuration.Options.MainMenu;
using Lantedor.Epsilon.Configuration.Options.Views;
using Lantedor.Epsilon.Configuration.Options.Workspace;
using Lantedor.Epsilon.Configuration.UI;
using Lantedor.Epsilon.ModuleVideo.Services.CctvKeyboard;
using Lantedor.Media;
using Lantedor.Media.Events;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
// The file's Action is the delegate; the routable Action of the namespace above would make it ambiguous.
using Action = System.Action;
using Lantedor.Synergis.Routables.Actions.Application;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Interfaces.Cctv;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Module.Options.Peripherals;
using Lantedor.VideoSurveillance.KeyboardProtocols.Protocols;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.GSpot;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Commands.InputManagers;
using Lantedor.Workspace.Services;

namespace Lantedor.VideoSurveillance.Module.Services
{
    /// <summary>
    /// Being a DependencyObject ties the service to the thread that created it. That is why
    /// DisconnectKeyboard checks CheckAccess and why the handlers that write IsConnected or shared
    /// state run their work through the Dispatcher.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Client)]
    public sealed class CctvKeyboardService : DependencyObject, ICctvKeyboardService
    {
        #region Static Dependency Properties

        /// <summary>
        /// Dependency property for IsConnected.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty =
            DependencyProperty.Register("IsConnected", typeof(bool), typeof(CctvKeyboardService), new PropertyMetadata(false));

        #endregion Static Dependency Properties

        #region Static Fields

        /// <summary>
        /// Static, so every instance in the process shares one GUID generated at type load. It is
        /// the service domain id passed when the separately hosted keyboard service is created, so
        /// a restart after the service is lost asks for the same domain id again.
        /// </summary>
        private static readonly string s_externalServiceDomainId = Guid.NewGuid().ToString();

        #endregion

        #region Constants

        /// <summary>
        /// Passed unchanged into the ServiceDomainCreationInfo that CreateExternalKeyboardService
        /// builds for the hosted keyboard service.
        /// </summary>
        private const LoadingStrategyType ExternalKeyboardServiceLoadingStrategy = LoadingStrategyType.NonLoadableService;

        #endregion

        #region Fields

        /// <summary>
        /// Created as the last step of the constructor and disposed as the last step of Dispose;
        /// Trace and TraceError both write through it.
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// This dictionary contains all the gestures and associated commands.
        /// </summary>
        private readonly Dictionary<Guid, IKeyInputGestureCollection> m_commandsDefaultGestures = new Dictionary<Guid, IKeyInputGestureCollection>();

        /// <summary>
        /// This list contains all the keyboard protocol available.
        /// </summary>
        private readonly IList<IKeyboardProtocol> m_keyboardProtocols = new List<IKeyboardProtocol>();

        /// <summary>
        /// Created and initialized with the workspace only by CreateInternalKeyboardService.
        /// OnIdValidationRequested asks it whether a keyboard-supplied ID names a valid entity of
        /// the requested type.
        /// </summary>
        private CctvKeyboardClientServiceWrapper m_cctvKeyboardClientServiceWrapper;

        /// <summary>
        /// This integer represents the camera logical ID of the current command entity.
        /// </summary>
        /// <remarks>
        /// This field tracks the entity object because the content id may be a sequence id, camera id or a view id.
        /// </remarks>
        private int m_commandEntityLogicalId;

        /// <summary>
        /// This value represents the type of the current command entity.
        /// </summary>
        /// <remarks>
        /// This field tracks the entity type because the content id may be a sequence id, camera id or a view id.
        /// </remarks>
        private EntityType m_commandEntityType;

        /// <summary>
        /// This integer represents the content id.
        /// </summary>
        private int m_contentId;

        /// <summary>
        /// The currently used IKeyboardProtocol implementation.
        /// </summary>
        private IKeyboardProtocol m_currentKeyboardProtocol;

        /// <summary>
        /// Is this class disposed.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Flag used to know if the license is incremented or not. This flag is used to avoid decrementing the license while the license is incremented yet.
        /// </summary>
        private bool m_isLicenseIncremented;

        /// <summary>
        /// was this command received in prior to issue this command?
        /// </summary>
        private bool m_isPanTiltStarted;

        /// <summary>
        /// was this command received in prior to issue this command?
        /// </summary>
        private bool m_isZoomStarted;

        /// <summary>
        /// This object represents the CCTV keyboard object.
        /// </summary>
        private ICctvKeyboardBridge m_keyboard;

        /// <summary>
        /// This integer represents the monitor id.
        /// </summary>
        private int m_monitorId;

        /// <summary>
        /// Holds the keyboard protocol selected in the option.
        /// </summary>
        private Guid m_selectedKeyboardProtocolGuid = Guid.Empty;

        /// <summary>
        /// This integer represents the total number of tiles in the current layout.
        /// </summary>
        private int m_numberOfTiles;

        /// <summary>
        /// This integer represents the tile index.
        /// </summary>
        private int m_tileId;

        /// <summary>
        /// This VideoMode represents the current video mode.
        /// </summary>
        private VideoMode m_videoMode;

        /// <summary>
        /// This IWorkspace represents the current workspace.
        /// </summary>
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        /// <summary>
        /// This represents the PTZ manager.
        /// </summary>
        private PtzCoordinatesManager m_ptzManager;

        /// <summary>
        /// Dead zone for pan and tilt values while the keyboard is in playback. It defaults to 20,
        /// and because it is readonly only the constructor can replace it from configuration.
        /// GetPlaybackSpeedFromPanSpeed also uses it as the lower edge of its first non-zero band.
        /// </summary>
        private readonly int PtzThreshold = 20;
        /// <summary>
        /// GUID of the PTZ camera the current PtzCoordinatesManager was built for. UpdatePtzManager
        /// compares against it to skip rebuilding for the same camera, and resets it to Guid.Empty
        /// when a non-PTZ camera is reported.
        /// </summary>
        private Guid m_lastCamera = Guid.Empty;

        #endregion

        #region Constructors

        public CctvKeyboardService()
        {
            // The threshold is read only when the current configuration is a
            // UiApplicationConfigurationBase; any other type leaves PtzThreshold at 20. The trace
            // goes through ApplicationDiagnostic because m_logger is still null at this point.
            var appConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (appConfig != null)
            {
                PtzThreshold = appConfig.Ptz.PtzThreshold;
                ApplicationDiagnostic.TraceFormat("Threshold={0}", PtzThreshold);
            }
            var sect = GlobalConfigurationManager.GetExeConfigurationSection<CctvKeyboardConfig>();
            // A 64-bit process (IntPtr.Size is 8) is always forced out of process. In a 32-bit
            // process the config section decides, and a missing section means in process.
            OutOfProcess = ((sect != null) && sect.OutOfProcess) || IntPtr.Size == 8;

            LastCmdReceived = Sentinel.Resources.TLanguage.GetString(570);
            IsConnected = false;
            // The value -1 means "nothing selected": SendGenericMatrixCommandAction sends nothing
            // while m_monitorId is -1. CreateKeyboard puts the three IDs back to -1 on every
            // keyboard creation. The 64-tile default is the same fallback UpdateTileContext writes
            // to the keyboard when it receives a non-positive count.
            m_monitorId = -1;
            m_tileId = -1;
            m_contentId = -1;
            m_numberOfTiles = 64;
            m_videoMode = VideoMode.Live;
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the keyboard is connected or not.
        /// </summary>
        public bool IsConnected
        {
            // Backed by IsConnectedProperty so the UI can bind to it. Outside the constructor,
            // only OnKeyboardProtocolIsConnectedChanged assigns it, copying the current protocol's
            // IsConnected inside a dispatcher callback.
            get { return (bool)GetValue(IsConnectedProperty); }
            set { SetValue(IsConnectedProperty, value); }
        }

        /// <summary>
        /// Provides a list of IKeyboardProtocol.
        /// </summary>
        public IList<IKeyboardProtocol> KeyboardProtocols
        {
            get
            {
                // Filled lazily on first read: each protocol from KeyboardProtocolBuilder is
                // initialized with whatever m_workspace holds at that moment and then added.
                // FindKeyboardProtocol searches only this backing list, so ConnectKeyboard finds
                // no protocol until this getter has been read at least once.
                if (m_keyboardProtocols.Count == 0)
                {
                    foreach (IKeyboardProtocol keyboardProtocol in KeyboardProtocolBuilder.KeyboardProtocols)
                    {
                        keyboardProtocol.Initialize(m_workspace);
                        m_keyboardProtocols.Add(keyboardProtocol);
                    }
                }
                return m_keyboardProtocols;
            }
        }

        /// <summary>
        /// Keep track of the last command received for information purpose.
        /// </summary>
        public string LastCmdReceived { get; set; }

        /// <summary>
        /// Keyboard execution model choice. Run Inside Workspace or Run Outside in a system tray host.
        /// Running outside Client process because a corrupt protocol could jeopardize the Client stability.
        /// </summary>
        private bool OutOfProcess { get; set; }

        /// <summary>
        /// Did the user pause the playback.
        /// </summary>
        private bool PlaybackStatePaused { get; set; }

        /// <summary>
        /// Returns the client network GUID from the current network options, or Guid.Empty when
        /// there are none. UpdatePtzManager passes it to GetStreams to pick the camera's stream
        /// list.
        /// </summary>
        private Guid Network
        {
            get
            {
                var network = Guid.Empty;
                var networkOptions = OptionsHelper.GetCurrentNetworkOptions(m_workspace);

                if (networkOptions != null)
                {
                    network = networkOptions.ClientNetwork;
                }
                return network;
            }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Called when an input event is received from the CCTV keyboard.
        /// </summary>
        public event InputHandler Detected;

        #endregion Events

        #region Event handlers

        private void OnActiveMonitorLogicalIdChanged(object sender, EventArgs e)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                // ConnectKeyboard subscribes this handler when the active monitor has no positive
                // logical ID yet. The first change that brings a positive ID while connected
                // selects that monitor and unsubscribes the handler, so later changes do not
                // reselect. While disconnected, the handler stays subscribed.
                if (m_workspace.ActiveMonitor.LogicalId > 0 && IsConnected)
                {
                    OnSelectMonitor(m_workspace.ActiveMonitor.LogicalId);
                    m_workspace.ActiveMonitor.LogicalIdChanged -= OnActiveMonitorLogicalIdChanged;
                }
            });
        }

        private void OnAnalogMonitorControllerUpdated(object sender, EventArgs e)
        {
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                // Acts only when m_monitorId names an analog monitor and that monitor is the one
                // the video service's controller is driving; digital monitors are left to the
                // tile-context path.
                var monitor = m_workspace.Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(m_monitorId, EntityType.AnalogMonitor);
                if (monitor != null)
                {
                    var contentId = 0;
                    EntityType entityType = EntityType.Unknown;

                    var videoService = m_workspace.Services.Get<IVideoService>();
                    if (videoService != null && videoService.AnalogMonitorController.AnalogMonitor == monitor.EntityGuid)
                    {
                        IBOEntity currentlyDisplayedContent = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(videoService.AnalogMonitorController.ConnectedEntity);
                        if (currentlyDisplayedContent != null)
                        {
                            // LogicalID is nullable, so an entity without one is pushed as content
                            // 0. If the connected entity cannot be resolved at all, content 0 with
                            // EntityType.Unknown is pushed. The other arguments are the current
                            // fields, so only the content and its type change.
                            contentId = currentlyDisplayedContent.LogicalID.GetValueOrDefault();
                            entityType = currentlyDisplayedContent.Type;
                        }
                        //The AnalogMonitorController and the WorkspaceContext collide somewhere.
                        //To be sure our source of truth is the WorkspaceContext, we force the view to use the context value.
                        UpdateTileContext(Guid.Empty, m_monitorId, m_tileId, contentId, entityType, m_numberOfTiles, m_videoMode);
                    }
                }
            }
        }


        private void OnCommandEntityChanged(object sender, System.EventArgs e)
        {
            if (m_workspace != null)
            {
                // Mirrors the command context's entity into a field.
                // SendGenericMatrixCommandAction compares this value with the requested ID to tell
                // whether the content is already shown.
                m_commandEntityLogicalId = m_workspace.CommandManager.Context.Entity;
            }
        }

        private void OnCommandEntityTypeChanged(object sender, System.EventArgs e)
        {
            if (m_workspace != null)
            {
                // Mirrors the context's entity type for the same comparison; both mirrors are
                // needed because a logical ID alone can name a camera, a sequence or a view.
                m_commandEntityType = m_workspace.CommandManager.Context.EntityType;
            }
        }

        private void OnExternalKeyboardServiceDestroyed(object sender, ServiceLostEventArgs args)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                // The lost service's proxy is detached and dropped first.
                // CreateExternalKeyboardService builds a new service only while m_keyboard is
                // null, so the reconnect below would otherwise reuse the dead proxy.
                UnregisterFromKeyboardServiceEvents();
                m_keyboard = null;

                //Restart keyboard service
                if (m_workspace != null)
                {
                    // The reconnect uses the last protocol GUID stored by ConnectKeyboard,
                    // CreateKeyboard or UpdateConfig. DisconnectKeyboard acts only while
                    // IsConnected is still true.
                    DisconnectKeyboard();
                    ConnectKeyboard(m_selectedKeyboardProtocolGuid);
                    Trace("CCTV Keyboard restarted.");
                }
            });
        }

        private void OnIdValidationRequested(object sender, KeyboardIdValidationEventArgs eventArgs)
        {
            // Sets IsValid directly on the event args, without going through the dispatcher, so
            // the answer is in place when the handler returns. The ID is cast from the event's
            // value to int before validation.
            eventArgs.IsValid = m_cctvKeyboardClientServiceWrapper.IsEntityValid((int)eventArgs.Id, eventArgs.TypeOfIdToCheck);
        }

        private void OnInvalidMatrixCommandReceived(object sender, KeyboardDataEventArgs eventArgs)
        {
            uint dataSize = eventArgs.DataSize;
            byte[] data = eventArgs.Data;

            LastCmdReceived = Sentinel.Resources.TLanguage.GetString(5107);
            string cmd = "OnInvalidMatrixCommandReceived";
            // Builds a hex dump of the first DataSize bytes, each in "X" format with no zero
            // padding and followed by a space. For bytes 0x0A, 0xFF the log reads
            // "OnInvalidMatrixCommandReceivedA FF ", with no separator after the handler name.
            for (int j = 0; j < dataSize; j++)
            {
                cmd += data[j].ToString("X");
                cmd += " ";
            }
            TraceError(cmd);
        }

        private void OnInvalidPtzCommandReceived(object sender, KeyboardDataEventArgs eventArgs)
        {
            uint dataSize = eventArgs.DataSize;
            byte[] data = eventArgs.Data;

            LastCmdReceived = Sentinel.Resources.TLanguage.GetString(5106);
            string cmd = "OnInvalidPtzCommandReceived >> ";
            // Same dump as the invalid matrix handler, but with a " >> " separator. For example,
            // bytes 0x81, 0x01 log "OnInvalidPtzCommandReceived >> 81 1 ".
            for (int j = 0; j < dataSize; j++)
            {
                cmd += data[j].ToString("X");
                cmd += " ";
            }
            TraceError(cmd);
        }

        private void OnKeyboardDisconnected(object sender, System.EventArgs e)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                // DisconnectKeyboard does real work only while IsConnected is still true. If the
                // protocol has already reported the drop, this leaves just the trace.
                DisconnectKeyboard();
                Trace("OnKeyboardDisconnected");
            });
        }

        private void OnKeyboardProtocolIsConnectedChanged(object sender, EventArgs eventArgs)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                if (m_workspace != null && m_workspace.Proxy != null && m_currentKeyboardProtocol != null)
                {
                    // Keeps the bindable flag in step with the protocol. When the protocol drops,
                    // the license unit is returned here once. The m_isLicenseIncremented flag
                    // stops DisconnectKeyboard or ConnectKeyboard from returning it a second time.
                    IsConnected = m_currentKeyboardProtocol.IsConnected;

                    if (!IsConnected && m_isLicenseIncremented)
                    {
                        m_workspace.Proxy.LicenseManager.DecrementLicense(TLicenseInfo.LicenseItem.ClientCctvKeyboard, 1);
                        m_isLicenseIncremented = false;
                    }
                }
            });
        }

        private void OnMatrixCommandReceived(object sender, KeyboardMatrixCommandReceivedEventArgs e)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                MatrixCommand matrixCommandCode = e.MatrixCommand;
                int arg1 = e.Arg1;
                int arg2 = e.Arg2;

                Trace(string.Format("OnMatrixCommand >> {0} - Arg1: {1} - Arg2: {2}", matrixCommandCode, arg1, arg2));

                LastCmdReceived = Sentinel.Resources.TLanguage.GetString(5105);

                switch (matrixCommandCode)
                {
                    case MatrixCommand.SelectMonitor:

                        // Selecting a monitor puts the keyboard back in live mode. Clearing the
                        // flag first means OnSelectMonitor skips its own GotoMonitor step, which
                        // it sends only while the flag is still set.
                        if (m_keyboard != null && m_keyboard.KeyboardInPlaybackMode)
                        {
                            m_keyboard.KeyboardInPlaybackMode = false;
                        }

                        PlaybackStatePaused = false;

                        OnSelectMonitor(arg1);

                        break;

                    case MatrixCommand.StartMacro:
                        {
                            OnStartMacro(arg1);
                        }
                        break;

                    case MatrixCommand.NewAlarm:
                        {
                            OnNewAlarm(arg1);
                        }
                        break;

                    case MatrixCommand.BookmarkCurrentTime:
                        {
                            OnBookmark();
                        }
                        break;

                    case MatrixCommand.SwitchRecordOnOff:
                        {
                            // arg1 of 1 starts recording and 0 stops it, both on the camera whose
                            // logical ID is m_contentId; any other value is ignored.
                            if (arg1 == 1)
                            {
                                OnStartRecording();
                            }
                            else if (arg1 == 0)
                            {
                                OnStopRecording();
                            }
                        }
                        break;

                    // Toggles the keyboard's playback flag before forwarding. Resetting
                    // PlaybackStatePaused makes a later joystick release (StopMovingUp in
                    // playback) send ResumePlayback rather than PausePlayback.
                    case MatrixCommand.PlaybackModeOnOff:

                        // Toggle Playback Mode
                        m_keyboard.KeyboardInPlaybackMode = !m_keyboard.KeyboardInPlaybackMode;

                        PlaybackStatePaused = false;

                        SendGenericMatrixCommandAction(matrixCommandCode, arg1, arg2);

                        break;

                    case MatrixCommand.GotoMonitor:

                        if (m_keyboard != null && m_keyboard.KeyboardInPlaybackMode)
                        {
                            m_keyboard.KeyboardInPlaybackMode = false;
                        }
                        PlaybackStatePaused = false;

                        SendGenericMatrixCommandAction(matrixCommandCode, arg1, arg2);

                        break;

                    // Remembering the pause lets TranformPtzCommandIntoPlaybackCommand re-send
                    // PausePlayback when the joystick is released, instead of resuming.
                    case MatrixCommand.PausePlayback:
                        // int arg1 = step by X laps of time

                        PlaybackStatePaused = true;

                        SendGenericMatrixCommandAction(matrixCommandCode, arg1, arg2);

                        break;

                    case MatrixCommand.ResumePlayback:

                        PlaybackStatePaused = false;

                        SendGenericMatrixCommandAction(matrixCommandCode, arg1, arg2);

                        break;

                    // Forwarded unchanged. On a digital monitor they become a MatrixCommandAction.
                    // On an analog monitor only the codes mapped in SendGenericMatrixCommandAction
                    // do anything, so Next, Prev, Ffwd, Fr, Slow, Sow and SmartOut have no effect
                    // there.
                    case MatrixCommand.Next:
                    case MatrixCommand.Prev:
                    case MatrixCommand.Ffwd:
                    case MatrixCommand.Fr:
                    case MatrixCommand.Slow:
                    case MatrixCommand.Sow:
                    case MatrixCommand.SmartOut:
                    case MatrixCommand.StartSeq:
                    case MatrixCommand.StartStopSeq:
                    case MatrixCommand.StepRightByOne:
                    case MatrixCommand.StepLeftByOne:
                    case MatrixCommand.SkipBackTime:
                    case MatrixCommand.SkipForwardTime:
                    case MatrixCommand.AckAlarmOnSelectedMonitor:
                    case MatrixCommand.Talk:
                    case MatrixCommand.Listen:
                    case MatrixCommand.FullscreenTile:
                    case MatrixCommand.DigitalZoom:
                    case MatrixCommand.StartGuardTour:
                    case MatrixCommand.StopGuardTour:
                    case MatrixCommand.SaveSnapshot:
                    case MatrixCommand.PtzStartRecordingPatternWithOptions:
                    case MatrixCommand.PtzStopRecordingPatternWithOptions:
                    case MatrixCommand.SelectTilePattern:
                        {
                            SendGenericMatrixCommandAction(matrixCommandCode, arg1, arg2);
                        }
                        break;

                    case MatrixCommand.PlaybackSpeed:
                        {
                            Lantedor.Workspace.Commands.ICommandManager commandManager = m_workspace.CommandManager;
                            if (commandManager != null)
                            {
                                // Integer division truncates: arg1 of 250 gives speed 2, and any
                                // arg1 from 0 to 99 gives 0.
                                commandManager.DispatchCommand(WorkspaceCommands.SetPlaybackSpeed, (arg1 / 100));
                            }
                        }
                        break;

                    case MatrixCommand.KeyDown:
                    case MatrixCommand.KeyUp:
                        // Raw key transitions are surfaced through Detected for gesture matching
                        // rather than executed here. The int cast keeps only the low 32 bits of
                        // DateTime.Now.Ticks, since casts are unchecked by default.
                        if (Detected != null)
                        {
                            var cctvKeyEventArgs = new CctvKeyboardEventArgs(null, (int)DateTime.Now.Ticks)
                            {
                                KeyTransition = (matrixCommandCode == MatrixCommand.KeyDown ? KeyTransition.Down : KeyTransition.Up),
                                ButtonNumber = arg1,
                                Argument = arg2,
                            };
                            Detected(this, cctvKeyEventArgs);
                        }

                        break;

                    case MatrixCommand.InvalidCommand:
                    default:
                        // Unknown or invalid codes are only logged; LastCmdReceived has already
                        // been updated above.
                        string errorMsg = "MatrixCommand.InvalidCommand";
                        TraceError(errorMsg);
                        break;
                }
            });
        }

        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            // Logoff can be raised off the dispatcher thread; DisconnectKeyboard re-posts itself
            // in that case.
            DisconnectKeyboard();
        }

        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            // Logon re-reads the keyboard options, which may auto-connect the selected protocol.
            UpdateConfig();
        }

        private void OnPtzCommandReceived(object sender, KeyboardPtzCommandReceivedEventArgs eventArgs)
        {
            Action handleCommand = () =>
            {
                PtzCommandType commandCode = eventArgs.PtzCommandType;
                int arg1 = eventArgs.Arg1;
                int arg2 = eventArgs.Arg2;
                int cameraNumber = eventArgs.CameraNumber;
                // Defaults to false. Each path that actually issues the command sets it to true;
                // the playback path takes the translator's result, which is always false.
                eventArgs.ReturnValue = false;

                Trace(string.Format("OnPTZCommand >> {0} - Arg1: {1} - Arg2: {2} - Cam#: {3}", commandCode, arg1, arg2, cameraNumber));

                LastCmdReceived = Sentinel.Resources.TLanguage.GetString(5104);

                switch (commandCode)
                {
                    case PtzCommandType.PreviousFrame:
                    case PtzCommandType.NextFrame:
                        {
                            // Frame stepping bypasses playback and PTZ routing: arg1 goes to the
                            // workspace frame command, Detected is raised with KeyTransition.None,
                            // and the early return skips the routing below. ReturnValue is true
                            // even when there is no command manager.
                            Lantedor.Workspace.Commands.ICommandManager commandManager = m_workspace.CommandManager;
                            if (commandManager != null)
                            {
                                Guid command = commandCode == PtzCommandType.PreviousFrame ? WorkspaceCommands.PreviousFrame : WorkspaceCommands.NextFrame;
                                commandManager.DispatchCommand(command, arg1);

                                if (Detected != null)
                                {
                                    var cctvKeyEventArgs = new CctvKeyboardEventArgs(null, (int)DateTime.Now.Ticks)
                                    {
                                        KeyTransition = KeyTransition.None,
                                        ButtonNumber = arg1,
                                        Argument = arg2,
                                    };
                                    Detected(this, cctvKeyEventArgs);
                                }
                            }
                            eventArgs.ReturnValue = true;
                        }
                        return;

                    // Only these four codes change the started flags. StopStartedPtz reads the
                    // flags to send StopMovingUp or ZoomOut when the tile context changes. The
                    // flags are updated before routing, so they change even if the command cannot
                    // be delivered.
                    case PtzCommandType.StartMovingUp:
                        m_isPanTiltStarted = true;
                        break;

                    case PtzCommandType.StopMovingUp:
                        m_isPanTiltStarted = false;
                        break;

                    case PtzCommandType.ZoomIn:
                        m_isZoomStarted = true;
                        break;

                    case PtzCommandType.ZoomOut:
                        m_isZoomStarted = false;
                        break;
                }

                // While the keyboard is in playback, pan and tilt steer playback instead of a
                // camera.
                if (m_keyboard.KeyboardInPlaybackMode)
                {
                    eventArgs.ReturnValue = TranformPtzCommandIntoPlaybackCommand(commandCode, arg1, arg2, cameraNumber);
                }
                else
                {
                    // Routing has three tiers. If the keyboard's monitor is the workspace's active
                    // monitor, the command goes through the workspace PTZ command. Otherwise it
                    // goes through the PtzCoordinatesManager that UpdateTileContext builds for a
                    // PTZ camera on another monitor. As a last resort a routed action goes
                    // directly to the camera.
                    int monId = 0;
                    monId = m_workspace.ActiveMonitor.LogicalId;

                    if ((m_monitorId == monId))
                    {
                        // PTZ Control thru Workspace GES Command.
                        m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzControlCommand, new object[] { commandCode, arg1, arg2 });
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.TraceDebug("OnPTZCommand >> PTZ Control command successfully sent");
                        }

                        eventArgs.ReturnValue = true;
                    }
                    else if (m_ptzManager != null)
                    {
                        // If the source monitor does not match the CommandManager Context monitor -> use the PtzManager to send out the ptz command of the source monitor
                        m_ptzManager.ControlPtz(commandCode, arg1, arg2);
                        if (m_logger.IsDebugEnabled)
                        {
                            m_logger.TraceDebug("OnPTZCommand >> PTZ Manager ControlPtz successfully sent");
                        }

                        eventArgs.ReturnValue = true;
                    }
                    else
                    {
                        // If we can't go thru the PtzControlCommand or use the PtzManager, legacy mode: Sending a PTZ command to the analog monitor
                        // through the CommandManager context will send the ptz command to the last ptz camera the user selected; be the source cctv not selected
                        TraceError("OnPTZCommand >> Couldn't sent PtzControlCommand or use PTZ Manager");

                        // Sent only when the content ID resolves to a PTZ camera. The action is
                        // addressed to that camera, and it goes to the camera owner's master
                        // application. The external entity falls back to the camera's own GUID
                        // when the owner has no master external entity.
                        PtzCommandAction action = ActionBuilder.Build(ActionType.PtzCommand) as PtzCommandAction;
                        var camera = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_contentId, EntityType.Camera);
                        if (action != null && camera != null && camera.IsPtz)
                        {
                            action.CommandType = commandCode;
                            action.Parameter1 = arg1;
                            action.Parameter2 = arg2;

                            // The action is added inside an event transaction that is begun and
                            // ended around AddRoutable; the other senders in this class call
                            // SendAction instead.
                            int transaction = m_workspace.Proxy.EventManager.BeginEventTransaction();
                            action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                            action.Timestamp = DateTime.UtcNow;
                            action.Recipient = camera.EntityGuid;
                            action.ExternalSystem = camera.Owners.MasterRole;
                            if (camera.Owners.MasterExternalEntity != Guid.Empty)
                                action.ExternalEntity = camera.Owners.MasterExternalEntity;
                            else
                                action.ExternalEntity = camera.EntityGuid;
                            action.DestinationApplications.Add(camera.Owners.MasterApplication);
                            // The source event names the current user as source and reuses the
                            // action's timestamp, so both carry the same time.
                            Lantedor.Synergis.Routables.Events.Event ev = EventBuilder.Build(EventType.Other, true);
                            ev.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                            ev.SourceEntity = m_workspace.Proxy.CurrentUserGuid;
                            ev.Timestamp = action.Timestamp;
                            action.SourceEvent = ev;
                            action.Schedule = Guids.AlwaysSchedule;
                            action.HandledByClient = true;
                            m_workspace.Proxy.EventManager.AddRoutable(transaction, action);
                            m_workspace.Proxy.EventManager.EndEventTransaction(transaction);

                            if (m_logger.IsDebugEnabled)
                            {
                                m_logger.TraceDebug("OnPTZCommand >> PTZ command successfully sent to camera {0}", camera.EntityGuid);
                            }

                            eventArgs.ReturnValue = true;
                        }
                        else
                        {
                            if (m_logger.IsDebugEnabled)
                            {
                                m_logger.TraceDebug("OnPTZCommand >> Could not send PTZ command to camera #{0}", m_contentId);
                            }
                        }
                    }
                }
            };
            // A stop that StopStartedPtz replays (sent by this service) runs at once, while the
            // context fields still name the camera it was started on; keyboard commands are queued.
            if (sender == this)
                handleCommand();
            else
                Dispatcher.SafeBeginInvoke(handleCommand);
        }

        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            // The analog monitor controller is reached through the video service registered in the
            // workspace, and subscribing waits until the workspace raises Initialized.
            SubscribeAnalogMonitorController();
        }

        #endregion

        #region ICctvKeyboardService Members

        /// <summary>
        /// Connects the specified IKeyboardProtocol to the keyboard.
        /// </summary>
        /// <param name="keyboardProtocolGuid">The protocol guid to connect to the keyboard.</param>
        public void ConnectKeyboard(Guid keyboardProtocolGuid)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                // The GUID is stored even when already connected, so a later restart or reconnect
                // uses it; apart from that, a connected keyboard is left untouched.
                m_selectedKeyboardProtocolGuid = keyboardProtocolGuid;
                if (!IsConnected)
                {
                    // A license unit is requested before anything else. Only on success is the
                    // previous protocol unsubscribed, the new one looked up and subscribed, the
                    // keyboard bridge created and the protocol connected to it.
                    LicenseRequestError keepRights = m_workspace.Proxy.LicenseManager.IncrementLicense(TLicenseInfo.LicenseItem.ClientCctvKeyboard, 1);
                    m_isLicenseIncremented = true;
                    if (keepRights == LicenseRequestError.Success)
                    {
                        LastCmdReceived = Sentinel.Resources.TLanguage.GetString(570);

                        UnsubscribeKeyboardProtocol();
                        m_currentKeyboardProtocol = FindKeyboardProtocol(keyboardProtocolGuid);
                        if (m_currentKeyboardProtocol != null)
                        {
                            SubscribeKeyboardProtocol();
                            CreateKeyboard(keyboardProtocolGuid);
                            m_currentKeyboardProtocol.Connect(m_keyboard);
                        }
                        else
                        {
                            TraceError("Invalid keyboard protocol type in ConnectKeyboard()");
                        }

                        // When connected, the active monitor is selected at once if it has a
                        // positive logical ID; otherwise the one-shot handler waits for one. When
                        // not connected, the license unit is returned.
                        if (IsConnected)
                        {
                            if (m_workspace.ActiveMonitor.LogicalId > 0)
                            {
                                OnSelectMonitor(m_workspace.ActiveMonitor.LogicalId);
                            }
                            else
                            {
                                m_workspace.ActiveMonitor.LogicalIdChanged += OnActiveMonitorLogicalIdChanged;
                            }
                        }
                        else
                        {
                            if (m_isLicenseIncremented)
                            {
                                m_workspace.Proxy.LicenseManager.DecrementLicense(TLicenseInfo.LicenseItem.ClientCctvKeyboard, 1);
                                m_isLicenseIncremented = false;
                            }
                        }
                    }
                    else
                    {
                        // A refused license shows a warning box built from resource strings, and
                        // nothing is connected.
                        EmoMessageBox.Show(Sentinel.Resources.TLanguage.GetString(9691),
                                               Sentinel.Resources.TLanguage.GetString(974),
                                               Sentinel.Resources.TLanguage.GetString(19),
                                               EmoMessageBoxImage.Warning);
                    }
                }
            });
        }


        /// <summary>
        /// Disconnects the CCTV keyboard.
        /// </summary>
        public void DisconnectKeyboard()
        {
            // From any other thread the method re-posts itself with plain Dispatcher.BeginInvoke
            // and returns, so everything below runs on the owning thread.
            if (!CheckAccess())
            {
                // If Proxy logged-off is fired from an OLE thread, the workspace can't be accessed.
                // Invoke on Dispatcher thread instead.
                Action callback = DisconnectKeyboard;
                Dispatcher.BeginInvoke(callback);
                return;
            }

            // IsConnected is not cleared here; it changes only when the protocol reports through
            // OnKeyboardProtocolIsConnectedChanged.
            if (IsConnected)
            {
                if (m_currentKeyboardProtocol != null)
                {
                    m_currentKeyboardProtocol.Disconnect();
                }
                // The tile-context unsubscribe happens only when m_monitorId names a digital
                // monitor; analog monitors never subscribed.
                var monitor = m_workspace.Proxy.EntityManager.GetEntity<IBOMonitor>(m_monitorId, EntityType.Monitor);
                if (monitor != null)
                {
                    UnsubscribeToTileContext(m_monitorId, monitor.Owners.MasterApplication);
                }

                if (m_isLicenseIncremented)
                {
                    m_workspace.Proxy.LicenseManager.DecrementLicense(TLicenseInfo.LicenseItem.ClientCctvKeyboard, 1);
                    m_isLicenseIncremented = false;
                }
            }
        }

        /// <summary>
        /// Returns the current context of this service.
        /// </summary>
        [UserCommand("CCTV")]
        [DebugMethod]
        public string GetCommandContext()
        {
            // Debug command. With monitor 101, tile 3 and content 12 it returns "Monitor=101,
            // Tile=3, Camera=12".
            return string.Format("Monitor={0}, Tile={1}, Camera={2}", m_monitorId, m_tileId, m_contentId);
        }

        public IKeyInputGestureCollection GetDefaultInputGesture(Guid id)
        {
            // Returns null for commands never registered and for commands that had no CCTV button
            // gestures.
            if (m_commandsDefaultGestures.ContainsKey(id))
            {
                return m_commandsDefaultGestures[id];
            }

            return null;
        }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="workspace">The workspace in which this service lives.</param>
        /// <exception cref="ArgumentNullException"><paramref name="workspace"/> is null.</exception>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            if (workspace == null)
            {
                // Thrown without a parameter name.
                throw new ArgumentNullException();
            }

            // An explicit cast to the richer workspace interface: a workspace that does not
            // implement it throws InvalidCastException. Workspace events are subscribed before
            // proxy events, and the proxy's logon handler later drives auto-connect.
            m_workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            SubscribeWorkspace();
            SubscribeProxy();
        }

        public void RegisterInputGesture(IWorkspaceCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException();
            }

            // The first registration for a command ID wins. Later calls with the same ID are
            // ignored until UnregisterInputGesture removes the entry.
            if (!m_commandsDefaultGestures.ContainsKey(command.Id))
            {
                IKeyInputGestureCollection addedGesturesCollection = null;
                foreach (InputGesture gesture in command.InputGestures)
                {
                    // Only CctvKeyboardButtonGesture instances are kept; other gesture types on
                    // the command are skipped.
                    CctvKeyboardButtonGesture cctvGesture = gesture as CctvKeyboardButtonGesture;
                    if (cctvGesture != null)
                    {
                        if (addedGesturesCollection == null)
                        {
                            addedGesturesCollection = new KeyInputGestureCollection();
                        }

                        addedGesturesCollection.Add(cctvGesture);
                    }
                }

                // A command with no CCTV gestures gets no entry, so GetDefaultInputGesture returns
                // null for it.
                if (addedGesturesCollection != null)
                {
                    m_commandsDefaultGestures[command.Id] = addedGesturesCollection;
                }
            }
        }

        [UserCommand("CCTV")]
        [DebugMethod(Description = "Sends data to the protocol has if it was coming from the keyboard.")]
        public bool SendDataToProtocol(string dataInHexa)
        {
            // Debug command that feeds bytes into the keyboard bridge as if they came from the
            // device. It returns false when there is no bridge or when parsing or feeding throws.
            if (m_keyboard != null)
            {
                try
                {
                    // Expects an even count of hex digits with no separators: "A501" feeds 0xA5,
                    // 0x01. "A50" throws in StringToByteArray and the method returns false.
                    byte[] bytesData = StringToByteArray(dataInHexa);
                    m_keyboard.OnReceiveFromKeyboard(bytesData, (uint)bytesData.Length);
                    return true;
                }
                catch
                {

                }
            }
            return false;
        }

        [UserCommand("CCTV")]
        [DebugMethod]
        public string SetCommandContext(string monitorId, string tileId, string cameraId)
        {
            int monId;
            // Each argument that does not parse as Int32 leaves its field unchanged. Only the
            // fields are written; the keyboard and the command context are not updated.
            if (Int32.TryParse(monitorId, out monId))
            {
                m_monitorId = monId;
            }

            int tid;
            if (Int32.TryParse(tileId, out tid))
            {
                m_tileId = tid;
            }

            int camId;
            if (Int32.TryParse(cameraId, out camId))
            {
                m_contentId = camId;
            }

            return string.Format("Monitor={0}, Tile={1}, Camera={2}", m_monitorId, m_tileId, m_contentId);
        }

        public bool TranformPtzCommandIntoPlaybackCommand(PtzCommandType commandCode, int arg1, int arg2, int cameraNumber)
        {
            switch (commandCode)
            {
                case PtzCommandType.StartMovingUp:
                    // Only StartMovingUp and StopMovingUp are translated. For StartMovingUp, arg1
                    // beyond plus or minus the threshold skips forward or back, and arg2 beyond
                    // the threshold resumes or pauses. With the threshold at 20, arg1 = 45 sends
                    // SkipForwardTime(0, 40), while arg1 = 20 sends nothing because the test is
                    // strict.
                    if (arg1 > PtzThreshold)
                    {
                        // The playback speed has a maximum of X4 Forward and X4 Backwards.
                        // This leaves the user five values between each direction:
                        //      X4 Backward < -80
                        //      X3 Backward -60 to -79
                        //      X2 Backward -40 to -59
                        //      X1 Backward -20 to -39
                        //      X0,  No Pan                        0
                        //      X1 Forward 20 to 39
                        //      X2 Forward 40 to 59
                        //      X3 Forward 60 to 79
                        //      X4 Forward 80 to 100 >
                        //

                        int playBackSpeed = GetPlaybackSpeedFromPanSpeed(arg1);

                        SendGenericMatrixCommandAction(MatrixCommand.SkipForwardTime, 0, playBackSpeed);
                    }
                    else if (arg1 < -PtzThreshold)
                    {
                        // The negative value is negated before banding, so arg1 = -65 gives speed
                        // 60 and sends SkipBackTime(0, 60).
                        int playBackSpeed = GetPlaybackSpeedFromPanSpeed(-arg1);
                        SendGenericMatrixCommandAction(MatrixCommand.SkipBackTime, 0, playBackSpeed);
                    }

                    // Tilt beyond the dead zone records the pause state before sending, so the
                    // joystick-release branch below re-sends the same state.
                    if (arg2 > PtzThreshold)
                    {
                        PlaybackStatePaused = false;
                        SendGenericMatrixCommandAction(MatrixCommand.ResumePlayback, 0, 0);
                    }
                    else if (arg2 < -PtzThreshold)
                    {
                        PlaybackStatePaused = true;
                        SendGenericMatrixCommandAction(MatrixCommand.PausePlayback, 0, 0);
                    }

                    break;
                case PtzCommandType.StopMovingUp:
                    // On release, the remembered pause or play state is re-sent. The method always
                    // returns false, which becomes the PTZ ReturnValue in playback.
                    if (!PlaybackStatePaused)
                    {
                        SendGenericMatrixCommandAction(MatrixCommand.ResumePlayback, 0, 0);
                    }
                    else
                    {
                        SendGenericMatrixCommandAction(MatrixCommand.PausePlayback, 0, 0);
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        public void UnregisterInputGesture(IWorkspaceCommand command)
        {
            // Removing the entry lets the next RegisterInputGesture call for this ID re-read the
            // command's gestures.
            if (m_commandsDefaultGestures.ContainsKey(command.Id))
            {
                m_commandsDefaultGestures.Remove(command.Id);
            }
        }

        public void UpdateTileContext(Guid applicationGuid, int monitorId, int tileId, int contentId, EntityType contentEntityType, int numberOfTiles, VideoMode videoMode)
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                // Without a keyboard bridge the whole context change is dropped, with only a debug
                // trace.
                if (m_keyboard != null)
                {
                    // Must run before the fields are overwritten, so the stop for a running pan or
                    // zoom is issued for the content it was started on.
                    StopStartedPtz(m_contentId);

                    m_monitorId = monitorId;
                    m_tileId = tileId;
                    m_contentId = contentId;
                    m_videoMode = videoMode;
                    m_numberOfTiles = numberOfTiles;

                    // The same IDs go into the command manager context so workspace commands
                    // target the tile the keyboard now addresses.
                    m_workspace.CommandManager.Context.Monitor = monitorId;
                    m_workspace.CommandManager.Context.Tile = tileId;
                    m_workspace.CommandManager.Context.Entity = contentId;
                    m_workspace.CommandManager.Context.EntityType = contentEntityType;

                    // For a monitor other than the active one, a PTZ manager is prepared for the
                    // content camera, giving OnPtzCommandReceived its second routing tier.
                    if (m_monitorId != m_workspace.ActiveMonitor.LogicalId)
                    {
                        var cam = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_contentId, EntityType.Camera);
                        if (cam != null)
                        {
                            UpdatePtzManager(cam);
                        }
                    }

                    m_logger.TraceDebug(string.Format("New context -> Monitor ID:{0}, Tile ID:{1}, ContentID:{2}", m_monitorId, m_tileId, m_contentId));
                    // Each bridge property is set in its own try block, so one failing setter does
                    // not stop the rest; failures are swallowed. The application number and the
                    // monitor number both receive the monitor ID.
                    try
                    {
                        m_keyboard.ApplicationNumber = m_monitorId;
                    }
                    catch (Exception)
                    {

                    }

                    try
                    {
                        m_keyboard.MonitorNumber = m_monitorId;
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // A non-positive tile count is sent as 64.
                        m_keyboard.NumberOfTiles = (numberOfTiles > 0) ? numberOfTiles : 64;
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        m_keyboard.CameraNumber = m_contentId;
                        // Playback mode follows the video mode only for camera content; sequences,
                        // views and other content force live mode.
                        if (contentEntityType == EntityType.Camera)
                        {
                            m_keyboard.KeyboardInPlaybackMode = (videoMode == VideoMode.Playback);
                        }
                        else
                        {
                            m_keyboard.KeyboardInPlaybackMode = false;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        m_keyboard.TileNumber = m_tileId;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (m_logger.IsDebugEnabled)
                {
                    m_logger.TraceDebug("UpdateTileContext >> Could not update current monitor ID {0} with specified monitor ID {1}. Is keyboard null?: {2}", m_monitorId, monitorId, (m_keyboard == null));
                }
            });
        }

        #endregion ICctvKeyboardService Members

        #region Static Methods

        private static byte[] StringToByteArray(string hex)
        {
            // Two hex digits per byte, so "0aFF" gives 0x0A, 0xFF. Convert.ToByte with base 16
            // accepts either letter case. An odd length makes the final Substring throw.
            int nbChars = hex.Length;

            byte[] bytes = new byte[nbChars / 2];
            for (int i = 0; i < nbChars; i += 2)
            {
                bytes[i / 2] = System.Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        #endregion Static Methods

        #region Methods

        /// <summary>
        /// We produce an executable that will contain the instance of the external keyboard service being the event sink.
        /// </summary>
        private void CreateExternalKeyboardService()
        {
            // Does nothing while a bridge exists. The hosted executable name is the entry
            // assembly's name plus ".KeyboardService"; for an entry assembly named App that is
            // "App.KeyboardService".
            if (m_keyboard == null)
            {
                var host = GlobalServiceHost.ServicePortal.CreateServiceHostProxy("/");
                if (host != null)
                {
                    string executablePath = string.Format("{0}.{1}", Assembly.GetEntryAssembly().GetName().Name, "KeyboardService");
                    var info = new ServiceDomainCreationInfo(AssemblySet.DefaultId, s_externalServiceDomainId, ExternalKeyboardServiceLoadingStrategy, executablePath);
                    // Keyboard events, including the service-lost notification, are registered
                    // only when CreateServiceIfNotExist returns true.
                    if (host.CreateServiceIfNotExist<CctvExternalKeyboard, ICctvKeyboardBridge>(info, "KeyboardService", out m_keyboard))
                    {
                        RegisterForKeyboardServiceEvents();
                    }

                    var domain = GlobalServiceHost.ServiceDomain;


                    // Establish connection in workspace process for the client api
                    if (!domain.ServiceExists("ClientCCTV"))
                    {
                        // The client service is registered once per service domain under
                        // "ClientCCTV", initialized with this workspace so it can be reached by
                        // remoting.
                        CctvKeyboardClientService cctvKeyboardClientService = new CctvKeyboardClientService();

                        // Initialize our service with a workspace.
                        cctvKeyboardClientService.Initialize(m_workspace);

                        // Add this service to the workspace's service domain so that it can be accessible by remoting.
                        domain.RegisterService("ClientCCTV", cctvKeyboardClientService);
                    }

                    // The URI is built from the domain's host endpoint and id. It is handed to the
                    // keyboard service on every creation, including restarts where "ClientCCTV"
                    // already exists.
                    string clientServiceUrl = GSpotProtocol.CreateUri(domain.HostEndPoint.Address.ToString(), domain.HostEndPoint.Port,
                                                                      domain.ServiceDomainId,
                                                                      "ClientCCTV");

                    // Initialize the keyboard service with the client service URI, also when a restart
                    // recreates it and the client service is already registered
                    m_keyboard.Initialize(clientServiceUrl);
                }
            }
        }

        /// <summary>
        /// In this version we create the CctvKeyboard library in the client process (this is not the desired scenario, but works for now).
        /// </summary>
        private void CreateInternalKeyboardService()
        {
            // Each call creates a new bridge bound to this object's dispatcher and a new client
            // service wrapper, replacing any previous ones.
            m_keyboard = new CctvExternalKeyboard(Dispatcher);

            // Client service wrapper
            m_cctvKeyboardClientServiceWrapper = new CctvKeyboardClientServiceWrapper();
            m_cctvKeyboardClientServiceWrapper.Initialize(m_workspace);

            RegisterForKeyboardServiceEvents();
        }

        private void CreateKeyboard(Guid keyboardProtocolGuid)
        {
            try
            {
                // OutOfProcess is fixed by the constructor, so the same creation path is used for
                // the lifetime of the service.
                if (OutOfProcess)
                {
                    CreateExternalKeyboardService();
                }
                else
                {
                    CreateInternalKeyboardService();
                }

                // Selection is reset so SendGenericMatrixCommandAction sends nothing until a
                // monitor is selected again.
                m_monitorId = -1;
                m_tileId = -1;
                m_contentId = -1;

                if (m_workspace != null)
                {
                    var keyboardProtocol = FindKeyboardProtocol(keyboardProtocolGuid);

                    if (keyboardProtocol != null)
                    {
                        // The bridge builds its protocol handling from the protocol identifier.
                        // m_selectedKeyboardProtocolGuid ends up holding the identifier found
                        // here.
                        m_keyboard.BuildKeyboardProtocol(keyboardProtocol.Identifier);
                        if (m_keyboard.LinkedJoystick != Guid.Empty)
                        {
                            IJoystickInputService jis = m_workspace.Services.Get<IJoystickInputService>();
                            if (jis != null)
                            {
                                jis.RefreshJoystickList();
                                if (!OutOfProcess)
                                {
                                    // The joystick list is refreshed in both modes, but the
                                    // joystick object is handed to the bridge only when it runs in
                                    // process.
                                    m_keyboard.SetJoystick(jis.GetJoystick(m_keyboard.LinkedJoystick));
                                }
                            }
                        }

                        m_selectedKeyboardProtocolGuid = keyboardProtocol.Identifier;
                    }
                }
            }
            catch (Exception e)
            {
                // Any creation failure is only logged. ConnectKeyboard still calls Connect on the
                // protocol with whatever m_keyboard holds.
                TraceError("Exception thrown in CreateKeyboard: " + e);
            }
        }

        private bool DoesUserHaveRightToSendToApplication(Guid applicationGuid)
        {
            // Sending to this client's own application is always allowed; any other application
            // needs remote access for the current user.
            return applicationGuid == m_workspace.Proxy.ApplicationGuid ||
                   Lantedor.Platform.Common.Core.Actions.ActionsHelper.HasRemoteAccess(m_workspace.Proxy, m_workspace.Proxy.CurrentUserGuid, applicationGuid);
        }

        private IKeyboardProtocol FindKeyboardProtocol(Guid protocolGuid)
        {
            // Returns the first protocol with a matching identifier from the lazily filled list,
            // or null.
            return m_keyboardProtocols.FirstOrDefault(keyboardProtocol => keyboardProtocol.Identifier == protocolGuid);
        }

        /// <summary>
        /// Maps a non-negative pan value to a band start. With the threshold at 20: 0–19 gives 0,
        /// 20–39 gives 20, 40–59 gives 40, 60–79 gives 60, 80–99 gives 80, and 100 or more gives
        /// 100. A negative value falls through to 100; callers pass only values beyond the
        /// threshold.
        /// </summary>
        private int GetPlaybackSpeedFromPanSpeed(int panSpeed)
        {
            // With a configured threshold of 50, a pan of 45 hits this first branch and gives 0.
            if ((panSpeed >= 0) && (panSpeed < PtzThreshold))
            {
                return 0;
            }
            else if ((panSpeed >= PtzThreshold) && (panSpeed < 40))
            {
                return 20;
            }
            else if ((panSpeed >= 40) && (panSpeed < 60))
            {
                return 40;
            }
            else if ((panSpeed >= 60) && (panSpeed < 80))
            {
                return 60;
            }
            else if ((panSpeed >= 80) && (panSpeed < 100))
            {
                return 80;
            }
            else
            {
                return 100;
            }
        }

        private bool OnBookmark()
        {
            try
            {
                var camera = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_contentId, EntityType.Camera);

                if (camera != null)
                {
                    // The bookmark goes on the camera whose logical ID is m_contentId, with that
                    // ID as its text, the local time, and the keyboard's playback flag. It returns
                    // false when the content is not a camera or when anything throws.
                    camera.AddBookmark(m_contentId.ToString(), DateTime.Now, (m_keyboard != null && m_keyboard.KeyboardInPlaybackMode));
                    return true;
                }
            }
            catch (Exception)
            {
                string message = "Exception Caught in method OnBookmark with content Id : " + m_contentId;
                TraceError(message);
            }

            return false;
        }

        private bool OnNewAlarm(int alarmId)
        {
            try
            {
                // A trigger-alarm action is addressed to the alarm with the given logical ID and
                // sent through SendAction. It returns false when the alarm or the action cannot be
                // built, or on an exception.
                TriggerAlarmAction action = ActionBuilder.Build(ActionType.TriggerAlarm) as TriggerAlarmAction;
                IBOAlarm alarm = m_workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmId, EntityType.Alarm);

                if (action != null && alarm != null)
                {
                    action.Recipient = alarm.EntityGuid;
                    action.Schedule = Guids.AlwaysSchedule;
                    action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                    action.Timestamp = DateTime.UtcNow;

                    Lantedor.Synergis.Routables.Events.Event sourceEvent = Lantedor.Synergis.Routables.Events.EventBuilder.Build(EventType.Other, true);
                    sourceEvent.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                    sourceEvent.SourceEntity = m_workspace.Proxy.CurrentUserGuid;
                    sourceEvent.Timestamp = action.Timestamp;
                    action.SourceEvent = sourceEvent;

                    m_workspace.Proxy.EventManager.SendAction(action);
                    return true;
                }
            }
            catch (Exception)
            {
                string message = "Exception Caught in method OnNewAlarm with alarmId Id : " + alarmId;
                TraceError(message);
            }

            return false;
        }

        /// <summary>
        /// The ID has two meanings. Values above 64 are monitor logical IDs that switch monitors,
        /// and values of 64 or less, zero and negatives included, are tile numbers on the current
        /// monitor. It returns true only after a successful monitor switch.
        /// </summary>
        private bool OnSelectMonitor(int monitorId)
        {
            bool retValue = false;

            try
            {
                // Leaving playback first asks the current monitor to show m_contentId again, then
                // clears the flag.
                if (m_keyboard != null && m_keyboard.KeyboardInPlaybackMode)
                {
                    SendGenericMatrixCommandAction(MatrixCommand.GotoMonitor, m_contentId, 0);
                    m_keyboard.KeyboardInPlaybackMode = false;
                }

                // Reselecting the current monitor does nothing and returns false. A new monitor ID
                // must resolve to a digital or an analog monitor, or nothing changes.
                if (monitorId > 64 && monitorId != m_monitorId)
                {
                    var previousMonitor = m_workspace.Proxy.EntityManager.GetEntity<IBOMonitor>(m_monitorId, EntityType.Monitor);
                    var nextMonitor = m_workspace.Proxy.EntityManager.GetEntity<IBOMonitor>(monitorId, EntityType.Monitor);
                    var nextAnalogMonitor = m_workspace.Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(monitorId, EntityType.AnalogMonitor);

                    // The old monitor's tile-context subscription is dropped before the new
                    // monitor ID is stored and the new digital monitor is subscribed.
                    retValue = ((nextMonitor != null) || (nextAnalogMonitor != null));
                    if (retValue)
                    {
                        if (previousMonitor != null)
                        {
                            UnsubscribeToTileContext(m_monitorId, previousMonitor.Owners.MasterApplication);
                        }

                        m_monitorId = monitorId;

                        // The command context update is posted rather than run inline, so it lands
                        // after the current dispatcher work.
                        Dispatcher.BeginInvoke(new Action(() => { m_workspace.CommandManager.Context.Monitor = monitorId; }));
                        if (nextMonitor != null)
                        {
                            m_workspace.Proxy.EntityManager.GetEntity<IBOApplication>(nextMonitor.Owners.MasterApplication);

                            SubscribeToTileContext(monitorId, nextMonitor.Owners.MasterApplication);

                            SendGenericMatrixCommandAction(MatrixCommand.SelectMonitor, m_monitorId, 0);
                        }

                        var videoService = m_workspace.Services.Get<IVideoService>();
                        if (videoService != null)
                        {
                            // The analog controller is pointed at the new analog monitor, or
                            // cleared to Guid.Empty when the new monitor is digital.
                            Action updateVideoService = () => { videoService.AnalogMonitorController.AnalogMonitor = (nextAnalogMonitor != null) ? nextAnalogMonitor.EntityGuid : Guid.Empty; };
                            Dispatcher.BeginInvoke(updateVideoService);
                        }
                    }
                }
                else if (monitorId <= 64)
                {
                    // Example: with monitor 101 selected, an ID of 3 sets the tile to 3 and sends
                    // SelectMonitor(101, 3).
                    m_tileId = monitorId;

                    SendGenericMatrixCommandAction(MatrixCommand.SelectMonitor, m_monitorId, m_tileId);
                }
            }
            catch (Exception)
            {
                string message = "Exception Caught in method OnSelectMonitor with monitor Id : " + monitorId;
                TraceError(message);
            }

            return retValue;
        }

        private bool OnStartMacro(int macroId)
        {
            try
            {
                // Same action pattern as OnNewAlarm, aimed at the macro with the given logical ID.
                ExecuteMacroAction action = ActionBuilder.Build(ActionType.ExecuteMacro) as ExecuteMacroAction;
                IBOMacro macro = m_workspace.Proxy.EntityManager.GetEntity<IBOMacro>(macroId, EntityType.Macro);

                if (action != null && macro != null)
                {
                    action.Recipient = macro.EntityGuid;
                    action.Schedule = Guids.AlwaysSchedule;
                    action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                    action.Timestamp = DateTime.UtcNow;

                    Lantedor.Synergis.Routables.Events.Event sourceEvent = Lantedor.Synergis.Routables.Events.EventBuilder.Build(EventType.Other, true);
                    sourceEvent.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                    sourceEvent.SourceEntity = m_workspace.Proxy.CurrentUserGuid;
                    sourceEvent.Timestamp = action.Timestamp;
                    action.SourceEvent = sourceEvent;

                    m_workspace.Proxy.EventManager.SendAction(action);
                    return true;
                }
            }
            catch (Exception)
            {
                string message = "Exception Caught in method OnStartMacro with macro Id : " + macroId;
                TraceError(message);
            }

            return false;
        }

        private bool OnStartRecording()
        {
            try
            {
                // Start and stop recording both act on the camera whose logical ID is m_contentId,
                // returning false when it is not a camera or the call throws.
                var camera = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_contentId, EntityType.Camera);

                if (camera != null)
                {
                    camera.StartRecording();
                    return true;
                }
            }
            catch (Exception)
            {
                string message = "Exception Caught in method OnStartRecording with content Id : " + m_contentId;
                TraceError(message);
            }
            return false;
        }

        private bool OnStopRecording()
        {
            try
            {
                var camera = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_contentId, EntityType.Camera);

                if (camera != null)
                {
                    camera.StopRecording();
                    return true;
                }
            }
            catch (Exception)
            {
                string message = "Exception caught in method OnStopRecording with content Id : " + m_contentId;
                TraceError(message);
            }
            return false;
        }

        private void RegisterForKeyboardServiceEvents()
        {
            if (m_keyboard != null)
            {
                if (OutOfProcess)
                {
                    // The service-lost notification exists only for the hosted bridge.
                    // UnregisterFromKeyboardServiceEvents removes exactly this set of handlers.
                    ServiceProxy.SubscribeServiceLost<ICctvKeyboardBridge>(m_keyboard, OnExternalKeyboardServiceDestroyed);
                }
                m_keyboard.BadMatrixCommandReceived += OnInvalidMatrixCommandReceived;
                m_keyboard.BadPtzCommandReceived += OnInvalidPtzCommandReceived;
                m_keyboard.Disconnected += OnKeyboardDisconnected;
                m_keyboard.IdValidationRequested += OnIdValidationRequested;
                m_keyboard.PtzCommandReceived += OnPtzCommandReceived;
                m_keyboard.MatrixCommandReceived += OnMatrixCommandReceived;
            }
        }

        private bool SendGenericMatrixCommandAction(MatrixCommand commandCode, int arg1, int arg2)
        {
            // Nothing is sent until a monitor has been selected.
            if (m_monitorId == -1) return false;
            var monitor = m_workspace.Proxy.EntityManager.GetEntity<IBOMonitor>(m_monitorId, EntityType.Monitor);
            var analogMonitor = m_workspace.Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(m_monitorId, EntityType.AnalogMonitor);

            // A digital monitor gets a MatrixCommandAction. An analog monitor gets a translated
            // workspace command run on the controller. Otherwise only a warning is logged. Only
            // the digital path returns true.
            if (monitor != null)
            {
                MatrixCommandAction action = ActionBuilder.Build(ActionType.MatrixCommand) as MatrixCommandAction;
                if (action != null)
                {
                    // Without rights to the monitor's owning application the command is dropped
                    // with a warning.
                    if (!DoesUserHaveRightToSendToApplication(monitor.Owners.MasterApplication))
                    {
                        m_logger.TraceWarning("SendGenericMatrixCommandAction >> User does not have the privilege to send to Monitor ID {0}", m_monitorId);
                        return false;
                    }
                    action.MatrixCommandCode = commandCode;
                    action.Argument1 = arg1;
                    action.Argument2 = arg2;
                    // Addressed to the monitor's master application, not to the monitor entity.
                    action.Recipient = monitor.Owners.MasterApplication;
                    action.Schedule = Guids.AlwaysSchedule;
                    action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                    action.Timestamp = DateTime.UtcNow;

                    Lantedor.Synergis.Routables.Events.Event evt = EventBuilder.Build(EventType.Other, true);
                    evt.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                    evt.SourceEntity = m_workspace.Proxy.CurrentUserGuid;
                    evt.Timestamp = action.Timestamp;
                    action.SourceEvent = evt;

                    m_workspace.Proxy.EventManager.SendAction(action);

                    return true;
                }
            }
            else if (analogMonitor != null)
            {
                // Analog monitors take workspace commands. Codes that stay at Guid.Empty are
                // silently ignored, and the parameter stays 0 unless a case sets it.
                var wsCommand = Guid.Empty;
                int commandParameter = 0;
                switch (commandCode)
                {
                    case MatrixCommand.GotoMonitor:
                        wsCommand = WorkspaceCommands.DisplayEntity;
                        var selectedEntity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(arg1);
                        // The parameter stays 0 when arg1 is the entity already shown and its type
                        // matches. For example, a shown camera 12 with arg1 = 12 leaves 0, while
                        // arg1 = 15 passes 15. An unresolved entity compares as type 0.
                        if ((selectedEntity != null ? selectedEntity.Type : 0) != m_commandEntityType || m_commandEntityLogicalId != arg1)
                        {
                            commandParameter = arg1;
                        }
                        break;
                    case MatrixCommand.StartSeq:
                        wsCommand = WorkspaceCommands.DisplaySequence;
                        // Same rule for sequences: passing the sequence that is already running
                        // leaves the parameter at 0.
                        if (m_commandEntityType != EntityType.Sequence || m_commandEntityLogicalId != arg1)
                        {
                            commandParameter = arg1;
                        }
                        break;
                    case MatrixCommand.DisplayAlarm:
                        wsCommand = WorkspaceCommands.DisplayEntity;
                        break;
                    case MatrixCommand.StartStopSeq:
                    case MatrixCommand.PausePlayback:
                    case MatrixCommand.ResumePlayback:
                        wsCommand = WorkspaceCommands.ToggleStartStopCycling;
                        break;
                    case MatrixCommand.StepRightByOne:
                    case MatrixCommand.SkipForwardTime:
                        wsCommand = WorkspaceCommands.GotoNextContentInCycle;
                        break;
                    case MatrixCommand.StepLeftByOne:
                    case MatrixCommand.SkipBackTime:
                        wsCommand = WorkspaceCommands.GotoPrevContentInCycle;
                        break;
                    case MatrixCommand.AckAlarmOnSelectedMonitor:
                        wsCommand = WorkspaceCommands.AckAlarm;
                        break;
                    case MatrixCommand.Listen:
                        wsCommand = WorkspaceCommands.ToggleListen;
                        break;
                    case MatrixCommand.Talk:
                        wsCommand = WorkspaceCommands.ToggleTalk;
                        break;
                    case MatrixCommand.FullscreenTile:
                        wsCommand = WorkspaceCommands.ToggleFullscreenTile;
                        break;
                    case MatrixCommand.DigitalZoom:
                        wsCommand = WorkspaceCommands.ToggleDigitalZoom;
                        break;
                    case MatrixCommand.StartGuardTour:
                        wsCommand = WorkspaceCommands.StartGuardTour;
                        break;
                    case MatrixCommand.StopGuardTour:
                        wsCommand = WorkspaceCommands.StopGuardTour;
                        break;
                    case MatrixCommand.SaveSnapshot:
                        wsCommand = WorkspaceCommands.SaveSnapshot;
                        break;
                    case MatrixCommand.PtzStartRecordingPatternWithOptions:
                        wsCommand = WorkspaceCommands.PtzStartRecordingPattern;
                        // The pattern commands and SelectTilePattern pass arg1 straight through.
                        commandParameter = arg1;
                        break;
                    case MatrixCommand.PtzStopRecordingPatternWithOptions:
                        wsCommand = WorkspaceCommands.PtzStopRecordingPattern;
                        commandParameter = arg1;
                        break;
                    case MatrixCommand.SelectTilePattern:
                        wsCommand = WorkspaceCommands.SelectTilePattern;
                        commandParameter = arg1;
                        break;
                    case MatrixCommand.SkipForwardFrame:
                    case MatrixCommand.SkipBackFrame:
                    case MatrixCommand.StepLeftMoreThanOne:
                    case MatrixCommand.StepRightMoreThanOne:
                    case MatrixCommand.GotoSpecificDateTime:
                    case MatrixCommand.SmartOut:
                    case MatrixCommand.SwitchRecordOnOff:
                    case MatrixCommand.Ffwd:
                    case MatrixCommand.Fr:
                    case MatrixCommand.Slow:
                    case MatrixCommand.Sow:
                    case MatrixCommand.PlaybackSpeed:
                    case MatrixCommand.KeyDown:
                    case MatrixCommand.KeyUp:
                    default:
                        break;
                }
                if (wsCommand != Guid.Empty)
                {
                    IWorkspaceCommand command;
                    m_workspace.CommandManager.Commands.TryGetValue(wsCommand, out command);

                    var videoService = m_workspace.Services.Get<IVideoService>();
                    if (command != null && videoService != null)
                    {
                        ExecuteCommandEventArgs args = new ExecuteCommandEventArgs(commandParameter);
                        // Runs only when the command is registered and the video service exists;
                        // the method still returns false.
                        videoService.AnalogMonitorController.ExecuteCommand(command, args);
                    }
                }
            }
            else
            {
                m_logger.TraceWarning("SendGenericMatrixCommandAction >> Monitor does not exist. Monitor ID: {0}", m_monitorId);
            }

            return false;
        }

        private void StopStartedPtz(int cameraNumber)
        {
            // Synthesizes StopMovingUp and ZoomOut with zero arguments and calls the handler with
            // this as sender. The matching flag is cleared by the handler's switch.
            if (m_isPanTiltStarted)
            {
                KeyboardPtzCommandReceivedEventArgs e = new KeyboardPtzCommandReceivedEventArgs(PtzCommandType.StopMovingUp, 0, 0, cameraNumber);
                OnPtzCommandReceived(this, e);
            }
            if (m_isZoomStarted)
            {
                KeyboardPtzCommandReceivedEventArgs e = new KeyboardPtzCommandReceivedEventArgs(PtzCommandType.ZoomOut, 0, 0, cameraNumber);
                OnPtzCommandReceived(this, e);
            }
        }

        private void SubscribeAnalogMonitorController()
        {
            var videoService = m_workspace.Services.Get<IVideoService>();
            if (videoService != null)
            {
                videoService.AnalogMonitorController.Updated += OnAnalogMonitorControllerUpdated;
            }
        }

        private void SubscribeKeyboardProtocol()
        {
            if (m_currentKeyboardProtocol != null)
            {
                m_currentKeyboardProtocol.IsConnectedChanged += OnKeyboardProtocolIsConnectedChanged;
            }
        }

        private void UpdatePtzManager(IBOCamera boCamera)
        {
            // A null camera counts as non-PTZ.
            bool cameraIsPtz = (boCamera != null) && boCamera.IsPtz;
            Guid currentCamera = (boCamera != null) ? boCamera.EntityGuid : Guid.Empty;

            // A rebuild happens only for a PTZ camera that differs from the last one. m_lastCamera
            // is updated first, so if the camera has no client bitrate stream, the manager stays
            // null and the same camera is not retried.
            if (cameraIsPtz && currentCamera != m_lastCamera)
            {
                m_lastCamera = currentCamera;

                //Dispose existing 
                DisposePtzCoordinateManager();

                // From our current camera, create a new PTZ coordinate manager based on this camera
                // Retrieve bitrate id
                string ptzManagerBitrate = boCamera.GetStreams(Network).Get(MediaTypeHelpers.ToMediaTypeGuid(MediaType.Bitrate), StreamingMode.Client).FirstOrDefault();

                // The first client-mode bitrate stream on the client network is used; without one,
                // no manager is created.
                if (!string.IsNullOrEmpty(ptzManagerBitrate))
                {
                    // Create and initialize
                    m_ptzManager = new PtzCoordinatesManager();
                    m_ptzManager.Initialize(boCamera.EntityGuid, ptzManagerBitrate, ReceivingMode.Multiplex, boCamera.Name, m_workspace.Proxy);

                    // Set the additionnal parameters
                    m_ptzManager.ConfigureAdditionalParameter("ApplicationGuid", m_workspace.Proxy.CurrentUserGuid);
                    // The manager receives the user GUID under "ApplicationGuid" and the
                    // application GUID under "UserApplicationGuid", as written here.
                    m_ptzManager.ConfigureAdditionalParameter("UserApplicationGuid", m_workspace.Proxy.ApplicationGuid);
                }
            }
            else
            {
                // A non-PTZ camera disposes the manager and forgets the last camera, so PTZ
                // routing falls back to the routed action.
                if (!cameraIsPtz)
                {
                    if (m_ptzManager != null)
                    {
                        m_ptzManager.Dispose();
                        m_ptzManager = null;
                    }

                    m_lastCamera = Guid.Empty;
                }
            }
        }

        private void SubscribeProxy()
        {
            if (m_workspace.Proxy != null)
            {
                m_workspace.Proxy.LoggedOn += OnProxyLoggedOn;
                m_workspace.Proxy.LoggedOff += OnProxyLoggedOff;
            }
        }

        private void SubscribeToTileContext(int monitorId, Guid applicationGuid)
        {
            // Asks the monitor's owning application to report its tile context to this application
            // for the given monitor. Rights are checked after the action is built.
            SubscribeToCurrentTileContextAction action = ActionBuilder.Build(ActionType.SubscribeToCurrentTileContext) as SubscribeToCurrentTileContextAction;

            if (action != null && DoesUserHaveRightToSendToApplication(applicationGuid))
            {
                action.Subscriber = m_workspace.Proxy.ApplicationGuid;
                action.MonitorId = monitorId;
                action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                action.Recipient = applicationGuid;

                Lantedor.Synergis.Routables.Events.Event evt = EventBuilder.Build(EventType.Other, true);
                evt.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                evt.SourceEntity = m_workspace.Proxy.CurrentUserGuid;
                action.SourceEvent = evt;

                action.Schedule = Guids.AlwaysSchedule;

                m_workspace.Proxy.EventManager.SendAction(action);
            }
        }

        private void SubscribeWorkspace()
        {
            if (m_workspace != null)
            {
                m_workspace.Initialized += OnWorkspaceInitialized;
                // Registers the service as an input manager with the command manager;
                // UnsubscribeWorkspace undoes each of these four subscriptions.
                m_workspace.CommandManager.RegisterInputManager(this);
                m_workspace.CommandManager.Context.EntityChanged += OnCommandEntityChanged;
                m_workspace.CommandManager.Context.EntityTypeChanged += OnCommandEntityTypeChanged;
            }
        }

        private void Trace(string message)
        {
            // Every traced message gets a trailing newline.
            message += Environment.NewLine;
            m_logger.TraceInformation(message);
        }

        private void TraceError(string message)
        {
            message += Environment.NewLine;
            m_logger.TraceError(message);
        }

        private void UnregisterFromKeyboardServiceEvents()
        {
            if (m_keyboard != null)
            {
                if (OutOfProcess)
                {
                    // Removes the same handlers RegisterForKeyboardServiceEvents adds, including
                    // the service-lost notification when running out of process.
                    ServiceProxy.UnsubscribeServiceLost<ICctvKeyboardBridge>(m_keyboard, OnExternalKeyboardServiceDestroyed);
                }

                m_keyboard.BadMatrixCommandReceived -= OnInvalidMatrixCommandReceived;
                m_keyboard.BadPtzCommandReceived -= OnInvalidPtzCommandReceived;
                m_keyboard.Disconnected -= OnKeyboardDisconnected;
                m_keyboard.IdValidationRequested -= OnIdValidationRequested;
                m_keyboard.PtzCommandReceived -= OnPtzCommandReceived;
                m_keyboard.MatrixCommandReceived -= OnMatrixCommandReceived;
            }
        }

        private void UnsubscribeAnalogMonitorController()
        {
            var videoService = m_workspace.Services.Get<IVideoService>();
            if (videoService != null)
            {
                videoService.AnalogMonitorController.Updated -= OnAnalogMonitorControllerUpdated;
            }
        }

        private void UnsubscribeKeyboardProtocol()
        {
            if (m_currentKeyboardProtocol != null)
            {
                m_currentKeyboardProtocol.IsConnectedChanged -= OnKeyboardProtocolIsConnectedChanged;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_workspace.Proxy != null)
            {
                m_workspace.Proxy.LoggedOn -= OnProxyLoggedOn;
                m_workspace.Proxy.LoggedOff -= OnProxyLoggedOff;
            }
        }

        private void UnsubscribeToTileContext(int monitorId, Guid applicationGuid)
        {
            // The rights check here runs before the action is built; without rights, nothing is
            // sent.
            if (!DoesUserHaveRightToSendToApplication(applicationGuid))
            {
                return;
            }

            UnsubscribeToCurrentTileContextAction action = ActionBuilder.Build(ActionType.UnsubscribeToCurrentTileContext) as UnsubscribeToCurrentTileContextAction;

            if (action != null)
            {
                action.Unsubscriber = m_workspace.Proxy.ApplicationGuid;
                action.MonitorId = monitorId;
                action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                action.Recipient = applicationGuid;

                Lantedor.Synergis.Routables.Events.Event evt = EventBuilder.Build(EventType.Other, true);
                evt.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                evt.SourceEntity = m_workspace.Proxy.CurrentUserGuid;
                action.SourceEvent = evt;

                action.Schedule = Guids.AlwaysSchedule;

                m_workspace.Proxy.EventManager.SendAction(action);
            }
        }

        private void UnsubscribeWorkspace()
        {
            if (m_workspace != null)
            {
                m_workspace.Initialized -= OnWorkspaceInitialized;
                m_workspace.CommandManager.UnregisterInputManager(this);
                m_workspace.CommandManager.Context.EntityChanged -= OnCommandEntityChanged;
                m_workspace.CommandManager.Context.EntityTypeChanged -= OnCommandEntityTypeChanged;
            }
        }

        private void UpdateConfig()
        {
            Dispatcher.SafeBeginInvoke(() =>
            {
                if (m_workspace != null)
                {
                    var option = m_workspace.Options.Get<CctvKeyboardOptionsExtension>();
                    if (option != null)
                    {
                        // Acts only when auto-connect is on and a keyboard is selected.
                        // DisconnectKeyboard runs inline here because this is already on the
                        // dispatcher thread, while ConnectKeyboard is queued behind it.
                        if (option.AutoConnect)
                        {
                            if (option.SelectedKeyboard != Guid.Empty)
                            {
                                m_selectedKeyboardProtocolGuid = option.SelectedKeyboard;
                                DisconnectKeyboard();
                                ConnectKeyboard(m_selectedKeyboardProtocolGuid);
                                Trace("CCTV Keyboard configuration updated.");
                            }
                        }
                    }
                }
            });
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (!m_isDisposed)
            {
                // Setting the flag first makes repeat calls do nothing. Handlers are detached
                // before the PTZ manager, the protocols and finally the logger are disposed.
                m_isDisposed = true;

                UnregisterFromKeyboardServiceEvents();
                UnsubscribeAnalogMonitorController();
                UnsubscribeProxy();
                UnsubscribeWorkspace();
                DisposePtzCoordinateManager();

                // Every protocol in the lazily filled list is disposed, then the current protocol
                // reference is disposed and cleared.
                foreach (IKeyboardProtocol keyboardProtocol in m_keyboardProtocols)
                {
                    keyboardProtocol.Dispose();
                }

                if (m_currentKeyboardProtocol != null)
                {
                    m_currentKeyboardProtocol.Dispose();
                    m_currentKeyboardProtocol = null;
                }

                m_logger.Dispose();
            }
        }

        private void DisposePtzCoordinateManager()
        {
            // Nulling the field after disposal makes repeat calls do nothing and lets
            // OnPtzCommandReceived see that no manager exists.
            if (m_ptzManager != null)
            {
                m_ptzManager.Dispose();
                m_ptzManager = null;
            }
        }

        #endregion
    }
}
