/*
 * Decides whether pan, tilt, zoom, focus, iris, preset, pattern, auxiliary, lock and on-screen
 * menu workspace commands are available for the camera shown by one video content owner, and turns
 * the allowed ones into queued camera commands. EvaluateCommand checks the camera entity, the
 * video mode, user privileges and the camera's PTZ capabilities. ExecuteCommand re-runs that
 * evaluation and, when it passes, turns the command parameter into speeds or indices and passes
 * them to EnqueuePtzCommand, which feeds a shared throttler. Pan and tilt speeds are kept per
 * instance so one axis can change while the other keeps moving. Static fields and a keyboard focus
 * handler registered for every UIElement remember the last continuous move, so it can be stopped
 * when keyboard focus moves to another element.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.PTZ;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;


namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    /// <summary>
    /// One instance serves one IVideoContent, but the static focus-tracking fields below are shared
    /// by every instance in the process.
    /// </summary>
    public sealed class PtzVideoContentController
    {
        #region EC-15267 PTZ commands via web-ux/mobile are throttled on the client side

        /// <summary>
        /// Last pan speed passed to ExecutePanTiltCommand, signed (negative left, positive right);
        /// ExecuteTiltCommand reuses it so that changing tilt does not stop an ongoing pan.
        /// </summary>
        private double m_currentPan;
        /// <summary>
        /// Last tilt speed passed to ExecutePanTiltCommand, signed (the Execute branches send up as
        /// positive and down as negative); ExecutePanCommand reuses it so that changing pan keeps
        /// the current tilt.
        /// </summary>
        private double m_currentTilt;
        /// <summary>
        /// Element that had keyboard focus when the latest continuous command (Zoom, PanTilt, Iris
        /// or Focus) was queued. It is held weakly so this static field does not keep a closed view
        /// alive, and it is null when the latest queued command was of any other kind.
        /// </summary>
        private static WeakReference s_focusedElement;
        /// <summary>
        /// Controller that queued that continuous command, also held weakly. Only one controller is
        /// tracked at a time across all instances, so a newer continuous command from another
        /// controller replaces this one.
        /// </summary>
        private static WeakReference s_controller;
        /// <summary>
        /// Kind of the tracked continuous command, used by the focus handler to choose the matching
        /// stop; it is VideoPTZCommand.None while nothing is tracked.
        /// </summary>
        private static VideoPTZCommand s_lastCommand;

        /// <summary>
        /// Runs once for the type, before the first instance is created or a static member is used,
        /// so the focus handler is registered a single time however many controllers exist.
        /// </summary>
        static PtzVideoContentController()
        {
            // A class handler on UIElement receives PreviewGotKeyboardFocus for every element in
            // the application, so a focus change anywhere can stop a move started by any
            // controller. The handler is never removed.
            EventManager.RegisterClassHandler(typeof(UIElement), Keyboard.PreviewGotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus));
        }

        #endregion EC-15267 PTZ commands via web-ux/mobile are throttled on the client side

        #region Private properties

        /// <summary>
        /// Video content this controller acts for. Its Camera guid, VideoMode, IsPtz and
        /// IsDigitalZoomActive drive evaluation, and it is attached to every queued PtzCommandItem.
        /// </summary>
        private IVideoContent Owner { get; set; }

        /// <summary>
        /// Datastore proxy read from the workspace once, in the constructor, and used for entity
        /// lookups and the current user's guid.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Source of the privilege checks and of the command manager used for display names.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        #endregion Private properties

        #region Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public PtzVideoContentController(IWorkspace workspace, IVideoContent owner)
        {
            // workspace must not be null because its Proxy is read at once; owner is stored
            // without a check but is dereferenced on every evaluation.
            Workspace = workspace;
            Proxy = workspace.Proxy;
            Owner = owner;
        }

        /// <summary>
        /// Evaluates a command
        /// </summary>
        /// <param name="command">Command to evaluate</param>
        /// <param name="args">Evaluation arguments</param>
        /// <returns>True if the command should use the active tile instead of the command's original context</returns>
        public bool EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Each command group follows the same steps: look up the camera for Owner.Camera, stop
            // if it is missing or a sequence (and, for most groups, if the video is not live),
            // then combine a privilege check with IPTZCapabilities.IsSupportedCommand. The return
            // value only says whether the id belongs to one of these PTZ groups. Availability is
            // reported through args.CanExecute, and args.Handled is set only once the camera
            // checks have passed.
            bool isActionCommand = false;
            // The pan group also holds the tilt-only moves and every pan and tilt stop, because
            // all of them share PtzCommandType.Pan in the capability check further down.
            bool isPanCommand = command.Id == WorkspaceCommands.PtzTiltUp
                             || command.Id == WorkspaceCommands.PtzPanRightTiltUp
                             || command.Id == WorkspaceCommands.PtzPanRight
                             || command.Id == WorkspaceCommands.PtzPanRightTiltDown
                             || command.Id == WorkspaceCommands.PtzTiltDown
                             || command.Id == WorkspaceCommands.PtzPanLeftTiltDown
                             || command.Id == WorkspaceCommands.PtzPanLeft
                             || command.Id == WorkspaceCommands.PtzPanLeftTiltUp
                             || command.Id == WorkspaceCommands.PtzPanStop
                             || command.Id == WorkspaceCommands.PtzTiltStop
                             || command.Id == WorkspaceCommands.PtzStopPanTilt;
            // Zoom in, zoom out and stop zoom share PtzCommandType.Zoom in the capability check.
            bool isZoomCommand = command.Id == WorkspaceCommands.PtzZoomIn
                              || command.Id == WorkspaceCommands.PtzZoomOut
                              || command.Id == WorkspaceCommands.PtzStopZoom;
            // This combined flag limits the digital zoom shortcut to pan, tilt and zoom, so focus,
            // iris, flip and home always go through the physical PTZ checks.
            bool isPanTiltZoomCommand = isPanCommand || isZoomCommand;
            // Preset commands check their privileges directly here rather than through
            // HasPtzPrivilege, which does not list them.
            if (command.Id == WorkspaceCommands.PtzGoToPreset || command.Id == WorkspaceCommands.PtzSetPreset
                || command.Id == WorkspaceCommands.PtzClearPreset)
            {
                isActionCommand = true;

                // When the lookup yields null, the camera is a sequence, or the video is not live,
                // nothing in args is changed, but the method still returns true.
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                if (camera != null && !camera.IsSequence && Owner.VideoMode == VideoMode.Live)
                {
                    IPTZCapabilities ptzCapabilities = camera.PTZCapabilities;
                    if (ptzCapabilities != null)
                    {
                        if (command.Id == WorkspaceCommands.PtzGoToPreset)
                        {
                            // Going to a preset needs UsePtzPresets, while setting or clearing a
                            // preset needs EditPtzPreset.
                            bool canExecute = Workspace.Privileges.HasPrivilege(Owner.Camera, Privilege.UsePtzPresets);
                            args.CanExecute = canExecute && ptzCapabilities.IsSupportedCommand(PtzCommandType.GoToPreset);
                            // The display name becomes the command's registered name followed by
                            // the raw parameter; for example, parameter 3 appends " 3" to the
                            // name.
                            args.OverridenName = string.Format("{0} {1}",
                                Workspace.CommandManager[WorkspaceCommands.PtzGoToPreset].Name, args.Parameter);
                        }
                        else if (command.Id == WorkspaceCommands.PtzSetPreset)
                        {
                            bool canExecute = Workspace.Privileges.HasPrivilege(Owner.Camera, Privilege.EditPtzPreset);
                            args.CanExecute = canExecute && ptzCapabilities.IsSupportedCommand(PtzCommandType.SetPreset);
                        }
                        else if (command.Id == WorkspaceCommands.PtzClearPreset)
                        {
                            bool canExecute = Workspace.Privileges.HasPrivilege(Owner.Camera, Privilege.EditPtzPreset);
                            args.CanExecute = canExecute && ptzCapabilities.IsSupportedCommand(PtzCommandType.ClearPreset);
                        }

                        if (args.CanExecute) // else short circuit
                        {
                            // The parameter may arrive as a string or as a boxed int. Any other
                            // type, or a string that does not parse, keeps the
                            // privilege-and-support result without the range check below.
                            bool success = false;
                            int preset = 0;

                            // Also disable "Go to preset 10" if there are only 9 presets
                            if (args.Parameter is string && Int32.TryParse(args.Parameter as string, out preset))
                            {
                                success = true;
                            }
                            else if (args.Parameter is int)
                            {
                                preset = (int)args.Parameter;
                                success = true;
                            }

                            // Example with NumberOfPresets 9 and PresetBase 1: "10" gives false,
                            // "0" gives false and "5" stays true. With PresetBase 0, preset 0
                            // passes.
                            if (success)
                            {
                                // Also disable "Go to preset 10" if there are only 9 presets
                                args.CanExecute = preset <= ptzCapabilities.NumberOfPresets;
                                // Disable "Go to preset 0" if bases are 1
                                if (preset == 0 && ptzCapabilities.PresetBase == 1)
                                {
                                    args.CanExecute = false;
                                }
                            }
                        }
                    }
                    // Handled is set even when PTZCapabilities is null; in that case this branch
                    // never assigned CanExecute.
                    args.Handled = true;
                }
            }
            else if (command.Id == WorkspaceCommands.PtzRunPattern || command.Id == WorkspaceCommands.PtzClearPattern
                || command.Id == WorkspaceCommands.PtzStartRecordingPattern || command.Id == WorkspaceCommands.PtzStopRecordingPattern)
            {
                // Pattern commands use HasPtzPrivilege: running a pattern needs UsePtzPatterns,
                // while recording or clearing one needs SetPtzPattern.
                isActionCommand = true;

                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                if (camera != null && !camera.IsSequence && Owner.VideoMode == VideoMode.Live)
                {
                    IPTZCapabilities ptzCapabilities = camera.PTZCapabilities;
                    if (ptzCapabilities != null)
                    {
                        bool canExecute = HasPtzPrivilege(command.Id, Owner.Camera);

                        if (canExecute)
                        {
                            if (command.Id == WorkspaceCommands.PtzRunPattern)
                            {
                                canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.RunPattern);
                            }
                            else if (command.Id == WorkspaceCommands.PtzClearPattern)
                            {
                                canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.ClearPattern);
                            }
                            else if (command.Id == WorkspaceCommands.PtzStartRecordingPattern)
                            {
                                canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.StartPatternRecording);
                            }
                            else if (command.Id == WorkspaceCommands.PtzStopRecordingPattern)
                            {
                                canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.StopPatternRecording);
                            }
                        }

                        // The pattern index is checked against NumberOfPattern and PatternBase in
                        // the same way as presets; for example, with 4 patterns based at 1, a
                        // parameter of 5 or 0 disables the command. args.CanExecute is written
                        // only inside this block, so when privilege or support fails it keeps the
                        // value it had on entry.
                        if (canExecute)
                        {
                            bool success = false;
                            int preset = 0;

                            // Also disable "Go to preset 10" if there are only 9 presets
                            if (args.Parameter is string && Int32.TryParse(args.Parameter as string, out preset))
                            {
                                success = true;
                            }
                            else if (args.Parameter is int)
                            {
                                preset = (int)args.Parameter;
                                success = true;
                            }

                            if (success)
                            {
                                // Also disable "Go to preset 10" if there are only 9 presets
                                canExecute = preset <= ptzCapabilities.NumberOfPattern;
                                // Disable "Go to preset 0" if bases are 1
                                if (preset == 0 && ptzCapabilities.PatternBase == 1)
                                {
                                    canExecute = false;
                                }
                            }
                            args.CanExecute = canExecute;
                        }
                    }
                    args.Handled = true;
                }
            }
            else if (command.Id == WorkspaceCommands.PtzSetAux || command.Id == WorkspaceCommands.PtzClearAux)
            {
                // Auxiliary outputs follow the same steps as patterns, with the SetPtzAuxiliaries
                // privilege, the NumberOfAux upper bound and AuxBase.
                isActionCommand = true;

                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                if (camera != null && !camera.IsSequence && Owner.VideoMode == VideoMode.Live)
                {
                    IPTZCapabilities ptzCapabilities = camera.PTZCapabilities;
                    if (ptzCapabilities != null)
                    {
                        bool canExecute = HasPtzPrivilege(command.Id, Owner.Camera);

                        if (canExecute)
                        {
                            if (command.Id == WorkspaceCommands.PtzSetAux)
                            {
                                canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.SetAux);
                            }
                            else if (command.Id == WorkspaceCommands.PtzClearAux)
                            {
                                canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.ClearAux);
                            }
                        }

                        if (canExecute)
                        {
                            bool success = false;
                            int preset = 0;

                            // Also disable "Go to preset 10" if there are only 9 presets
                            if (args.Parameter is string && Int32.TryParse(args.Parameter as string, out preset))
                            {
                                success = true;
                            }
                            else if (args.Parameter is int)
                            {
                                preset = (int)args.Parameter;
                                success = true;
                            }

                            if (success)
                            {
                                // Also disable "Go to preset 10" if there are only 9 presets
                                canExecute = preset <= ptzCapabilities.NumberOfAux;
                                // Disable "Go to preset 0" if bases are 1
                                if (preset == 0 && ptzCapabilities.AuxBase == 1)
                                {
                                    canExecute = false;
                                }
                            }
                            args.CanExecute = canExecute;
                        }
                    }
                    args.Handled = true;
                }
            }
            else if (command.Id == WorkspaceCommands.PtzLock)
            {
                // Lock evaluation also excludes plugin cameras and does not consult PTZ
                // capabilities; it only needs the LockPtz privilege.
                isActionCommand = true;
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                if ((camera != null) && !camera.IsSequence && !camera.IsPluginCamera && Owner.VideoMode == VideoMode.Live)
                {
                    // These defaults describe a lock request; they are replaced by the unlock
                    // variants below when the lock is held by the current user or by the empty
                    // guid.
                    args.OverridenIcon = ImageProvider.GetImageSource(SmallImage.Icon_Ptz_Lock_Request);
                    args.OverridenName = TLanguage.GetString((int)UIStringCode.Tooltip_CmdPtzLock);

                    if (Workspace.Privileges.HasPrivilege(Owner.Camera, Privilege.LockPtz))
                    {
                        args.CanExecute = true;

                        // Check if PTZ is locked by someone else and update the command icon/text accordingly
                        if (camera.LockState != PtzLockState.Unlocked)
                        {
                            Guid lockingUserId = camera.LockingUserId;
                            // An empty locking user guid is treated like the current user's own
                            // lock, so the command offers unlock. ExecuteCommand uses the same
                            // test to choose between lock and unlock.
                            if (lockingUserId == Proxy.CurrentUserGuid || lockingUserId == Guid.Empty)
                            {
                                args.OverridenIcon = ImageProvider.GetImageSource(SmallImage.Icon_Ptz_Unlock_Request);
                                args.OverridenName = TLanguage.GetString((int)UIStringCode.Tooltip_CmdPtzUnlock);
                            }

                            // If the locking user cannot be resolved, CanExecute stays true from
                            // the privilege check above.
                            IBOUser user = Proxy.EntityManager.GetEntity<IBOUser>(lockingUserId);
                            if (user != null)
                            {
                                // Any one of three tests enables the command while a lock is held:
                                // the lock belongs to the current user; the locking user's numeric
                                // security level for this camera is greater than the current
                                // user's; or the current user is an administrator and the locking
                                // user is not. Example: locking user level 5, current user level
                                // 3, different users, neither an administrator: 5 > 3, so the
                                // command is enabled.
                                args.CanExecute = lockingUserId == Proxy.CurrentUserGuid // Can always unlock your own locked PTZ
                                    || user.GetSecurityLevelForCamera(camera.EntityGuid) > Proxy.EntityManager.CurrentUser.GetSecurityLevelForCamera(camera.EntityGuid) // You have a higher security level than whoever locked the PTZ
                                    || (!user.IsAdministrator && Proxy.EntityManager.CurrentUser.IsAdministrator); // You are an administrator, User who set the lock is not
                            }
                        }
                    }
                    args.Handled = true;
                }
            }
            else if (isPanTiltZoomCommand || command.Id == WorkspaceCommands.PtzFocusFar || command.Id == WorkspaceCommands.PtzFocusNear
                || command.Id == WorkspaceCommands.PtzStopFocus || command.Id == WorkspaceCommands.PtzIrisClose
                || command.Id == WorkspaceCommands.PtzIrisOpen || command.Id == WorkspaceCommands.PtzStopIris
                || command.Id == WorkspaceCommands.PtzFlip || command.Id == WorkspaceCommands.PtzHome)
            {
                // Unlike the other groups, this group does not require live video, so these
                // commands are also evaluated for non-live content.
                isActionCommand = true;

                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                if (camera != null && !camera.IsSequence)
                {
                    // Digital zoom shortcut: a user with the DigitalZoom privilege can run a pan,
                    // tilt or zoom command without any PTZ capability check, provided Owner.IsPtz
                    // is false or Owner.IsDigitalZoomActive is true. Otherwise the physical PTZ
                    // checks below decide.
                    bool canExecute = Workspace.Privileges.HasPrivilege(Owner.Camera, Privilege.DigitalZoom) && isPanTiltZoomCommand && (!Owner.IsPtz || Owner.IsDigitalZoomActive);

                    if (!canExecute)
                    {
                        IPTZCapabilities ptzCapabilities = camera.PTZCapabilities;

                        if (ptzCapabilities != null)
                        {
                            // Motion, zoom, flip and home need BasicPtzOperations; focus and iris
                            // need ChangeFocusAndIris.
                            canExecute = HasPtzPrivilege(command.Id, Owner.Camera);
                            if (canExecute)
                            {
                                // The capability check tests the feature family, not the exact
                                // command, so the start and stop commands of one axis always get
                                // the same result.
                                if (isPanCommand)
                                {
                                    canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.Pan);
                                }
                                else if (isZoomCommand)
                                {
                                    canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.Zoom);
                                }
                                else if (command.Id == WorkspaceCommands.PtzFocusFar || command.Id == WorkspaceCommands.PtzFocusNear
                                    || command.Id == WorkspaceCommands.PtzStopFocus)
                                {
                                    canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.Focus);
                                }
                                else if (command.Id == WorkspaceCommands.PtzIrisClose || command.Id == WorkspaceCommands.PtzIrisOpen
                                    || command.Id == WorkspaceCommands.PtzStopIris)
                                {
                                    canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.Iris);
                                }
                                else if (command.Id == WorkspaceCommands.PtzFlip)
                                {
                                    canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.Flip);
                                }
                                else if (command.Id == WorkspaceCommands.PtzHome)
                                {
                                    canExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.Home);
                                }
                            }
                        }
                    }
                    // Unlike the other groups, this one always writes CanExecute once the camera
                    // checks pass; the result is false when there are no capabilities and the
                    // shortcut did not apply.
                    args.CanExecute = canExecute;
                    args.Handled = true;
                }
            }
            else if (command.Id == WorkspaceCommands.PtzMenuOn || command.Id == WorkspaceCommands.PtzMenuOff
                || command.Id == WorkspaceCommands.PtzMenuOk || command.Id == WorkspaceCommands.PtzMenuDown
                || command.Id == WorkspaceCommands.PtzMenuDownUp
                || command.Id == WorkspaceCommands.PtzMenuUp || command.Id == WorkspaceCommands.PtzMenuUpUp
                || command.Id == WorkspaceCommands.PtzMenuLeft || command.Id == WorkspaceCommands.PtzMenuLeftUp
                || command.Id == WorkspaceCommands.PtzMenuRight || command.Id == WorkspaceCommands.PtzMenuRightUp)
            {
                // On-screen menu commands need only BasicPtzOperations plus the matching menu
                // capability.
                isActionCommand = true;

                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                if (camera != null && !camera.IsSequence && Owner.VideoMode == VideoMode.Live)
                {
                    IPTZCapabilities ptzCapabilities = camera.PTZCapabilities;
                    if (ptzCapabilities != null)
                    {
                        args.CanExecute = Workspace.Privileges.HasPrivilege(Owner.Camera, Privilege.BasicPtzOperations);

                        if (args.CanExecute)
                        {
                            if (command.Id == WorkspaceCommands.PtzMenuOn)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.OnMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuOff)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.OffMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuOk)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.OkMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuDown)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.DownMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuDownUp)
                            {
                                // Each ...Up variant is checked against the same capability as its
                                // base direction, but ExecuteCommand sends it as its own
                                // VideoPTZCommand.
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.DownMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuUp)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.UpMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuUpUp)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.UpMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuLeft)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.LeftMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuLeftUp)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.LeftMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuRight)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.RightMenu);
                            }
                            else if (command.Id == WorkspaceCommands.PtzMenuRightUp)
                            {
                                args.CanExecute = ptzCapabilities.IsSupportedCommand(PtzCommandType.RightMenu);
                            }
                        }
                    }
                    args.Handled = true;
                }
            }

            // The result is true for any recognised PTZ id, even when the camera checks failed, so
            // callers can tell an unavailable PTZ command from a command that is not PTZ at all.
            return isActionCommand;
        }

        /// <summary>
        /// Execute a command
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="args">Execution arguments</param>
        public bool ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Evaluation is repeated on a fresh args object that carries the same parameter, so a
            // CanExecute value cached earlier by the caller cannot push through a command that is
            // not currently allowed. Only when the id is a PTZ command and evaluation allows it
            // does a branch below queue a command, set args.Handled and return. Otherwise nothing
            // is queued and the evaluation result is returned unchanged.
            EvaluateCommandEventArgs evaluateArgs = new EvaluateCommandEventArgs(args.Parameter);
            bool itsAPtzCommand = EvaluateCommand(command, evaluateArgs);

            if (itsAPtzCommand && evaluateArgs.CanExecute)
            {
                // Preset index parsing mirrors EvaluateCommand. If the string does not parse,
                // nothing is queued, but Handled is still set.
                if (command.Id == WorkspaceCommands.PtzGoToPreset)
                {
                    if (args.Parameter is string)
                    {
                        int preset;
                        if (Int32.TryParse(args.Parameter as string, out preset))
                        {
                            EnqueuePtzCommand(VideoPTZCommand.GoToPreset, preset, 0);
                        }
                    }
                    else if (args.Parameter is int)
                    {
                        int preset = (int)args.Parameter;
                        EnqueuePtzCommand(VideoPTZCommand.GoToPreset, preset, 0);
                    }
                    args.Handled = true;
                    return itsAPtzCommand;
                }

                if (command.Id == WorkspaceCommands.PtzSetPreset)
                {
                    if (args.Parameter is string)
                    {
                        int preset;
                        if (Int32.TryParse(args.Parameter as string, out preset))
                        {
                            EnqueuePtzCommand(VideoPTZCommand.SetPreset, preset, 0);
                        }
                    }
                    else if (args.Parameter is int)
                    {
                        int preset = (int)args.Parameter;
                        EnqueuePtzCommand(VideoPTZCommand.SetPreset, preset, 0);
                    }
                    args.Handled = true;
                    return itsAPtzCommand;
                }

                if (command.Id == WorkspaceCommands.PtzClearPreset)
                {
                    if (args.Parameter is string)
                    {
                        int preset;
                        if (Int32.TryParse(args.Parameter as string, out preset))
                        {
                            EnqueuePtzCommand(VideoPTZCommand.ClearPreset, preset, 0);
                        }
                    }
                    else if (args.Parameter is int)
                    {
                        int preset = (int)args.Parameter;
                        EnqueuePtzCommand(VideoPTZCommand.ClearPreset, preset, 0);
                    }
                    args.Handled = true;
                    return itsAPtzCommand;
                }

                // If the camera cannot be found here, nothing is queued, Handled stays unset and
                // control reaches the final return.
                if (command.Id == WorkspaceCommands.PtzLock)
                {
                    IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(Owner.Camera);
                    if (camera != null)
                    {
                        Guid lockingUserId = camera.LockingUserId;
                        // The command locks when the PTZ is unlocked or is held by another
                        // non-empty user id. When the current user or the empty guid holds it, an
                        // optimistic unlock is sent instead, which matches the icon choice in
                        // EvaluateCommand.
                        if ((camera.LockState == PtzLockState.Unlocked) || (lockingUserId != Proxy.CurrentUserGuid && lockingUserId != Guid.Empty))
                        {
                            // The software client does not manage ptz lock in an optimistic manner.
                            EnqueuePtzCommand(VideoPTZCommand.PtzLock, 1);
                        }
                        else
                        {
                            EnqueuePtzCommand(VideoPTZCommand.OptimisticPtzUnlock);
                        }
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                }
                else
                {
                    // Speeds come from Convert.ToInt32 on the parameter, so a null parameter gives
                    // 0 and a non-numeric string throws FormatException; 0 falls back to
                    // Settings.Instance.PtzSpeed. The direction comes from the command, not from
                    // the parameter's sign: Math.Abs removes the sign and the branch reapplies it,
                    // so PanLeft with "-30" or "30" both pan at -30.
                    if (command.Id == WorkspaceCommands.PtzPanLeft)
                    {
                        int panSpeed = Convert.ToInt32(args.Parameter);
                        if(panSpeed == 0)
                            panSpeed = Settings.Instance.PtzSpeed;
                        ExecutePanCommand(-Math.Abs(panSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzPanRight)
                    {
                        int panSpeed = Convert.ToInt32(args.Parameter);
                        if (panSpeed == 0)
                            panSpeed = Settings.Instance.PtzSpeed;
                        ExecutePanCommand(Math.Abs(panSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    // Diagonal moves use one speed for both axes; for example, PanLeftTiltUp at 25
                    // sends pan -25 and tilt +25.
                    if (command.Id == WorkspaceCommands.PtzPanLeftTiltUp)
                    {
                        int panTiltSpeed = Convert.ToInt32(args.Parameter);
                        if (panTiltSpeed == 0)
                            panTiltSpeed = Settings.Instance.PtzSpeed;
                        ExecutePanTiltCommand(-Math.Abs(panTiltSpeed), Math.Abs(panTiltSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzPanLeftTiltDown)
                    {
                        int panTiltSpeed = Convert.ToInt32(args.Parameter);
                        if(panTiltSpeed == 0)
                            panTiltSpeed = Settings.Instance.PtzSpeed;
                        ExecutePanTiltCommand(-Math.Abs(panTiltSpeed), -Math.Abs(panTiltSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzPanRightTiltUp)
                    {
                        int panTiltSpeed = Convert.ToInt32(args.Parameter);
                        if(panTiltSpeed == 0)
                            panTiltSpeed = Settings.Instance.PtzSpeed;
                        ExecutePanTiltCommand(Math.Abs(panTiltSpeed), Math.Abs(panTiltSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzPanRightTiltDown)
                    {
                        int panTiltSpeed = Convert.ToInt32(args.Parameter);
                        if (panTiltSpeed == 0)
                            panTiltSpeed = Settings.Instance.PtzSpeed;
                        ExecutePanTiltCommand(Math.Abs(panTiltSpeed), -Math.Abs(panTiltSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    // PanStop zeroes only the pan axis through ExecutePanCommand, so a running
                    // tilt continues; PtzStopPanTilt below stops both axes.
                    if (command.Id == WorkspaceCommands.PtzPanStop)
                    {
                        ExecutePanCommand(0);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzTiltDown)
                    {
                        int tiltSpeed = Convert.ToInt32(args.Parameter);
                        if (tiltSpeed == 0)
                            tiltSpeed = Settings.Instance.PtzSpeed;
                        ExecuteTiltCommand(-Math.Abs(tiltSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzTiltUp)
                    {
                        int tiltSpeed = Convert.ToInt32(args.Parameter);
                        if (tiltSpeed == 0)
                            tiltSpeed = Settings.Instance.PtzSpeed;
                        ExecuteTiltCommand(Math.Abs(tiltSpeed));
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzTiltStop)
                    {
                        ExecuteTiltCommand(0);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzStopPanTilt)
                    {
                        ExecutePanTiltCommand(0, 0);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    // Zoom sends its direction in arg1 (0 in, 1 out) and its speed in arg2. Focus
                    // uses 0 for near and 1 for far, and iris uses 1 for close and 0 for open.
                    if (command.Id == WorkspaceCommands.PtzZoomIn)
                    {
                        int zoomSpeed = Convert.ToInt32(args.Parameter);
                        if (zoomSpeed == 0)
                            zoomSpeed = Settings.Instance.PtzSpeed;
                        EnqueuePtzCommand(VideoPTZCommand.Zoom, 0, zoomSpeed);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzZoomOut)
                    {
                        int zoomSpeed = Convert.ToInt32(args.Parameter);
                        if (zoomSpeed == 0)
                            zoomSpeed = Settings.Instance.PtzSpeed;
                        EnqueuePtzCommand(VideoPTZCommand.Zoom, 1, zoomSpeed);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzStopZoom)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.StopZoom);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzFocusNear)
                    {
                        int focusSpeed = Convert.ToInt32(args.Parameter);
                        if (focusSpeed == 0)
                            focusSpeed = Settings.Instance.PtzSpeed;
                        EnqueuePtzCommand(VideoPTZCommand.Focus, 0, focusSpeed);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzFocusFar)
                    {
                        int focusSpeed = Convert.ToInt32(args.Parameter);
                        if (focusSpeed == 0)
                            focusSpeed = Settings.Instance.PtzSpeed;
                        EnqueuePtzCommand(VideoPTZCommand.Focus, 1, focusSpeed);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzStopFocus)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.StopFocus);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzIrisClose)
                    {
                        int irisSpeed = Convert.ToInt32(args.Parameter);
                        if (irisSpeed == 0)
                            irisSpeed = Settings.Instance.PtzSpeed;
                        EnqueuePtzCommand(VideoPTZCommand.Iris, 1, irisSpeed);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzIrisOpen)
                    {
                        int irisSpeed = Convert.ToInt32(args.Parameter);
                        if (irisSpeed == 0)
                            irisSpeed = Settings.Instance.PtzSpeed;
                        EnqueuePtzCommand(VideoPTZCommand.Iris, 0, irisSpeed);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzStopIris)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.StopIris);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzFlip)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.Flip);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzHome)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.Home);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    // Pattern and auxiliary ids are read from the parameter with no default speed
                    // fallback, so a null parameter sends index 0. The id goes in arg1 and arg2
                    // stays 0.
                    if (command.Id == WorkspaceCommands.PtzClearPattern)
                    {
                        int tourId = Convert.ToInt32(args.Parameter);
                        EnqueuePtzCommand(VideoPTZCommand.ClearPattern, tourId);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzRunPattern)
                    {
                        int tourId = Convert.ToInt32(args.Parameter);
                        EnqueuePtzCommand(VideoPTZCommand.RunPattern, tourId);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzStartRecordingPattern)
                    {
                        int tourId = Convert.ToInt32(args.Parameter);
                        EnqueuePtzCommand(VideoPTZCommand.StartPatternRecording, tourId);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzStopRecordingPattern)
                    {
                        int tourId = Convert.ToInt32(args.Parameter);
                        EnqueuePtzCommand(VideoPTZCommand.StopPatternRecording, tourId);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzSetAux)
                    {
                        int auxId = Convert.ToInt32(args.Parameter);
                        EnqueuePtzCommand(VideoPTZCommand.SetAux, auxId);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzClearAux)
                    {
                        int auxId = Convert.ToInt32(args.Parameter);
                        EnqueuePtzCommand(VideoPTZCommand.ClearAux, auxId);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    // Menu commands carry no arguments.
                    if (command.Id == WorkspaceCommands.PtzMenuOn)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.OnMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuOff)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.OffMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuOk)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.OkMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuDown)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.DownMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuDownUp)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.DownMenuUp);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuUp)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.UpMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuUpUp)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.UpMenuUp);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuLeft)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.LeftMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuLeftUp)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.LeftMenuUp);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuRight)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.RightMenu);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                    if (command.Id == WorkspaceCommands.PtzMenuRightUp)
                    {
                        EnqueuePtzCommand(VideoPTZCommand.RightMenuUp);
                        args.Handled = true;
                        return itsAPtzCommand;
                    }
                }
            }

            // Reached when the id is not a PTZ command, when evaluation refused it, or when a
            // branch above did not return, such as PtzLock with no camera.
            return itsAPtzCommand;
        }

        /// <summary>
        /// Execute a pan command.
        /// </summary>
        /// <param name="pan">Pan speed with sign to direct the pan. Negative value to pan left and positive value to pan right.</param>
        public void ExecutePanCommand(double pan)
        {
            // Pan-only commands keep the last tilt. For example, while tilting up at 40, PanRight
            // 30 sends PanTilt(30, 40), and a following PanStop sends PanTilt(0, 40).
            ExecutePanTiltCommand(pan, m_currentTilt);
        }

        /// <summary>
        /// Executes a pan tilt command.
        /// </summary>
        /// <param name="pan">Pan speed with sign to direct the pan. Negative value to pan left and positive value to pan right. Zero if not panning.</param>
        /// <param name="tilt">Tilt speed with sign to direct the tilt. Negative is down to up, positive is up to down. Zero if not tilting.</param>
        public void ExecutePanTiltCommand(double pan, double tilt)
        {
            // Both axes are stored before sending so that later single-axis calls build on them.
            // The focus handler also calls this with (0, 0), which resets both values.
            m_currentPan = pan;
            m_currentTilt = tilt;

            Vector panTilt = new Vector(m_currentPan, m_currentTilt);
            // If either axis is nonzero, PanTilt is sent, with each speed truncated toward zero by
            // the int cast (12.7 becomes 12). Only when both axes are exactly zero is StopPanTilt
            // sent, and that also clears the focus-tracking state in EnqueuePtzCommand.
            if (Math.Abs(panTilt.X) > double.Epsilon || Math.Abs(panTilt.Y) > double.Epsilon)
            {
                // Execute the pan tilt command
                EnqueuePtzCommand(VideoPTZCommand.PanTilt, (int)panTilt.X, (int)panTilt.Y);
            }
            else
            {
                // Stop the pan tilt command
                EnqueuePtzCommand(VideoPTZCommand.StopPanTilt, 0, 0);
            }
        }

        /// <summary>
        /// Executes a tilt only command.
        /// </summary>
        /// <param name="tilt">Tilt speed with sign to direct the tilt. Negative is down to up, positive is up to down.</param>
        public void ExecuteTiltCommand(double tilt)
        {
            // Tilt-only commands keep the last pan, mirroring ExecutePanCommand. For example,
            // while panning left at -20, TiltStop sends PanTilt(-20, 0).
            ExecutePanTiltCommand(m_currentPan, tilt);
        }

        /// <summary>
        /// Enqueues cmd with two optional arguments.
        /// </summary>
        /// <param name="cmd">A <see cref="VideoPTZCommand"/> to be enqueued for sending to the server.</param>
        /// <param name="arg1">First command argument.</param>
        /// <param name="arg2">Second command argument.</param>
        private void EnqueuePtzCommand(VideoPTZCommand cmd, int arg1 = 0, int arg2 = 0)
        {
            // Only continuous moves (Zoom, PanTilt, Iris, Focus) are recorded in the static
            // fields, together with the element that has keyboard focus, so
            // OnPreviewGotKeyboardFocus can stop them. Any other command, including every stop
            // command, clears the record, so at most one move is tracked across all controllers.
            // Every call ends by passing a PtzCommandItem for Owner to PtzCommandsThrottler,
            // whether or not the move was recorded.
            if (cmd == VideoPTZCommand.Zoom || cmd == VideoPTZCommand.PanTilt || cmd == VideoPTZCommand.Iris || cmd == VideoPTZCommand.Focus)
            {
                // Keyboard.FocusedElement can be null. A WeakReference to null reports IsAlive as
                // false, so in that case the focus handler sends no automatic stop.
                s_focusedElement = new WeakReference(Keyboard.FocusedElement);
                s_controller = new WeakReference(this);
                s_lastCommand = cmd;
            }
            else
            {
                s_focusedElement = null;
                s_controller = null;
                s_lastCommand = VideoPTZCommand.None;
            }
            PtzCommandsThrottler.EnqueueCommand(new PtzCommandItem(Owner, cmd, arg1, arg2));
        }

        /// <summary>
        /// Determines if the camera ptz commmand can be sent based on the privilege.
        /// </summary>
        /// <param name="commandId">The PTZ command identifier.</param>
        /// <param name="cameraGuid">The command camera identifier.</param>
        /// <returns>If the PTZ command is not sent because of lack of privilege false is returned.</returns>
        private bool HasPtzPrivilege(Guid commandId, Guid cameraGuid)
        {
            // Maps a command id to the privilege it needs. Any id outside these groups, including
            // preset, lock and menu commands, returns false; EvaluateCommand checks the privileges
            // for those commands itself.
            bool result = false;

            if (commandId == WorkspaceCommands.PtzPanLeft || commandId == WorkspaceCommands.PtzPanRight
                || commandId == WorkspaceCommands.PtzPanLeftTiltUp || commandId == WorkspaceCommands.PtzPanRightTiltUp
                || commandId == WorkspaceCommands.PtzPanLeftTiltDown || commandId == WorkspaceCommands.PtzPanRightTiltDown
                || commandId == WorkspaceCommands.PtzPanStop
                || commandId == WorkspaceCommands.PtzTiltDown || commandId == WorkspaceCommands.PtzTiltUp || commandId == WorkspaceCommands.PtzTiltStop
                || commandId == WorkspaceCommands.PtzStopPanTilt
                || commandId == WorkspaceCommands.PtzZoomIn || commandId == WorkspaceCommands.PtzZoomOut || commandId == WorkspaceCommands.PtzStopZoom
                || commandId == WorkspaceCommands.PtzFlip || commandId == WorkspaceCommands.PtzHome)
            {
                result = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.BasicPtzOperations);
            }
            else if (commandId == WorkspaceCommands.PtzFocusFar || commandId == WorkspaceCommands.PtzFocusNear
                || commandId == WorkspaceCommands.PtzStopFocus
                || commandId == WorkspaceCommands.PtzIrisClose || commandId == WorkspaceCommands.PtzIrisOpen
                || commandId == WorkspaceCommands.PtzStopIris)
            {
                result = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.ChangeFocusAndIris);
            }
            else if (commandId == WorkspaceCommands.PtzRunPattern)
            {
                result = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.UsePtzPatterns);
            }
            else if (commandId == WorkspaceCommands.PtzStartRecordingPattern || commandId == WorkspaceCommands.PtzStopRecordingPattern
                || commandId == WorkspaceCommands.PtzClearPattern)
            {
                result = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.SetPtzPattern);
            }
            else if (commandId == WorkspaceCommands.PtzSetAux || commandId == WorkspaceCommands.PtzClearAux)
            {
                result = Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.SetPtzAuxiliaries);
            }

            return result;
        }
        /// <summary>
        /// Called before any UIElement gains keyboard focus. It acts only when a continuous move is
        /// tracked, both weak targets are still alive, and focus is moving to an element other than
        /// the one focused when the move started. In that case the recorded controller is told to
        /// send the matching stop.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters")]
        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus landing on the same element that was recorded when the move started does
            // nothing, so the move continues.
            if (null != s_focusedElement && null != s_controller && s_focusedElement.IsAlive && s_controller.IsAlive && e.NewFocus != s_focusedElement.Target)
            {
                // The tile has remove keyboard focus, we're sending the move stop command
                var controller = (PtzVideoContentController)s_controller.Target;
                // PanTilt is stopped through ExecutePanTiltCommand so that the controller's stored
                // pan and tilt go back to zero; the other moves queue their stop command directly.
                // Every path goes through EnqueuePtzCommand, which clears the static tracking
                // fields.
                switch (s_lastCommand)
                {
                    case VideoPTZCommand.PanTilt:
                        controller.ExecutePanTiltCommand(0, 0);
                        break;
                    case VideoPTZCommand.Zoom:
                        controller.EnqueuePtzCommand(VideoPTZCommand.StopZoom, 0, 0);
                        break;
                    case VideoPTZCommand.Focus:
                        controller.EnqueuePtzCommand(VideoPTZCommand.StopFocus, 0, 0);
                        break;
                    case VideoPTZCommand.Iris:
                        controller.EnqueuePtzCommand(VideoPTZCommand.StopIris, 0, 0);
                        break;
                }

                // After this, later focus changes do nothing until another continuous move is
                // queued.
                s_focusedElement = null;
            }
        }

        #endregion Public methods
    }
}
