/*
 * Drives a camera's pan, tilt, zoom, focus, iris, presets, patterns and aux outputs through three
 * SOAP services: positioning, lens and script control. Each call builds a short-lived client from
 * the camera's service address, binding and connect parameters. GetPtzCaps reports which of these
 * the camera offers and caches the rotation velocity limits that PanTilt later needs to scale
 * speeds. SendCommand adds commands to a shared queue under a CCR lock, and a self-rescheduling
 * timer chain drains that queue one command per turn, with at least 100 ms between turns; a
 * current-position request runs at once instead. Failures of queued commands can only be logged,
 * because SendCommand has already returned by the time they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Ccr.Core;

using ZenlaTec.PelcoServiceReferencesSarix;
using PelcoServicesSarix.PelcoServiceReferencesSarix;
using ZenlaTec.DranetiaServiceReferencesSarix; using DranetiaServicesSarix.DranetiaServiceReferencesSarix;

using UnitDriverBase;
using UnitDriverCommon;

using Cameras.Common.Parameters;

namespace PelcoVMSUnitDriver
{
    public class PelcoVMSPTZ
    {
        /// <summary>
        /// Supplies the service addresses, binding, connect parameters, HasService checks and the
        /// Guid used in error logs.
        /// </summary>
        private PelcoVMSCamera m_camera;
        /// <summary>
        /// Runs the service clients and is where WaitForTimer tasks and the interval timers are
        /// scheduled.
        /// </summary>
        private DispatcherQueue m_dispatcherQueue;
        /// <summary>
        /// Holds the token WaitForTimer must take before each turn. The constructor posts one so
        /// the first turn runs without delay, and each turn posts the next token 100 ms after it
        /// ends.
        /// </summary>
        private Port<DateTime> m_timerPort = new Microsoft.Ccr.Core.Port<DateTime>();
        /// <summary>
        /// Pending commands in arrival order; read and changed only while m_ptzLock is held.
        /// </summary>
        private List<Command> m_ptzThrottledCommands;
        /// <summary>
        /// Serializes SendCommand and OnSendPtzCommand, including the camera call each one makes
        /// while holding it.
        /// </summary>
        private UnitDriverBase.ILockPort m_ptzLock;
        /// <summary>
        /// True while a WaitForTimer chain is scheduled; SendCommand starts a chain only when this
        /// is false, so a second chain is not started beside a running one.
        /// </summary>
        private bool m_processingCommands;
        /// <summary>
        /// Maps each start command to its stop command; SendCommand treats both members of a pair
        /// as one axis when trimming the queue.
        /// </summary>
        private static Dictionary<CommandType, CommandType> m_ptzStartStopPairs;
        /// <summary>
        /// Maps each script command type to the camera script name format; the preset, pattern or
        /// aux number fills {0}.
        /// </summary>
        private static Dictionary<CommandType, string> m_ptzScriptCommandFormatPair = new Dictionary<CommandType, string>();
        /// <summary>
        /// Rotation velocity limits cached by GetPtzCaps; while this is null PanTilt sends zero
        /// speed on both axes.
        /// </summary>
        private Xyzlimits m_ptzSpeedLimits = null;

        /// <summary>
        /// When more than this many commands of one start/stop pair are queued, SendCommand drops
        /// all of them before adding the new one.
        /// </summary>
        private const int MaxNumberOfSimilarCommands = 2;
        /// <summary>
        /// Milliseconds between the end of one queue turn and the earliest start of the next.
        /// </summary>
        private const int MinPtzCommandInterval = 100;

        /// <summary>
        /// Direction codes sent in the lens service's zoom, iris and focus requests; 0 is sent
        /// instead when a command carries no direction.
        /// </summary>
        private const uint ZoomWide = 1;
        private const uint ZoomTele = 2;

        private const uint IrisOpen = 2;
        private const uint IrisClose = 1;

        private const uint FocusFar = 2;
        private const uint FocusNear = 1;

        /// <summary>
        /// On/off values for the lens service's auto iris and auto focus requests.
        /// </summary>
        private const int AutoIrisOn = 1;
        private const int AutoIrisOff = 0;

        private const int AutoFocusOn = 1;
        private const int AutoFocusOff = 0;

        /// <summary>
        /// Set by Dispose; stops new turns being scheduled and makes a turn that is already pending
        /// return without sending anything.
        /// </summary>
        private bool m_isDisposed;

        static PelcoVMSPTZ()
        {
            m_ptzStartStopPairs = new Dictionary<CommandType, CommandType>();
            m_ptzStartStopPairs[CommandType.StartPanTilt] = CommandType.StopPanTilt;
            m_ptzStartStopPairs[CommandType.StartZoom] = CommandType.StopZoom;
            m_ptzStartStopPairs[CommandType.StartFocus] = CommandType.StopFocus;
            m_ptzStartStopPairs[CommandType.StartIris] = CommandType.StopIris;

            // Goto, delete and set preset all use the same name, so preset 3 is the script
            // "PRESET3" for every preset operation; StartScript chooses the operation by command
            // type.
            m_ptzScriptCommandFormatPair[CommandType.OnUnitGotoPresetPosition] = "PRESET{0}";
            m_ptzScriptCommandFormatPair[CommandType.OnUnitDeletePresetPosition] = "PRESET{0}";
            m_ptzScriptCommandFormatPair[CommandType.OnUnitSetPresetPosition] = "PRESET{0}";
            m_ptzScriptCommandFormatPair[CommandType.OnUnitStartPTZPattern] = "PATTERN{0}";
            m_ptzScriptCommandFormatPair[CommandType.OnUnitStopPTZPattern] = "PATTERN{0}";
            m_ptzScriptCommandFormatPair[CommandType.ClearAux] = "AUXOFF{0}";
            m_ptzScriptCommandFormatPair[CommandType.SetAux] = "AUXON{0}";
        }

        public PelcoVMSPTZ(PelcoVMSCamera camera, DispatcherQueue dispatcherQueue)
        {
            m_camera = camera;
            m_dispatcherQueue = dispatcherQueue;
            m_ptzLock = CcrLock.BuildLockPort();
            m_ptzThrottledCommands = new List<Command>();
            m_processingCommands = false;
            // This first token lets the first WaitForTimer pass at once; later tokens come from
            // the 100 ms timer.
            m_timerPort.Post(DateTime.MinValue);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only raises the flag; service clients are created and disposed inside each call, so this
        /// class keeps none open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                m_isDisposed = true;
            }
        }

        ~PelcoVMSPTZ()
        {
            Dispose(false);
        }

        /// <summary>
        /// Must run before pan/tilt commands can move the camera, because it is the only place the
        /// speed limits get cached. Capability flags are written even if the limit query fails, and
        /// that failure goes into responseMsg.
        /// </summary>
        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg, EntityCapsBuilder capsBuilder)
        {
            EntityCapsConfiguration entityCapsConfig = capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
            entityCapsConfig.NumberOfInstances = 1;

            bool hasService = m_camera.HasService(PelcoServiceType.PositioningControl);

            if (hasService)
            {
                using (PositioningControlPortTypeClientCcr positioningControlClient = new PositioningControlPortTypeClientCcr(m_dispatcherQueue,
                    m_camera.GetServiceUri(PelcoServiceType.PositioningControl), m_camera.ServiceBinding, m_camera.ConnectParams))
                {
                    // The iterator waits here for the reply; on success the rotation limits
                    // replace the cache, while a null result leaves the previous limits in place.
                    yield return positioningControlClient.GetVelocityLimitsCcr(new GetVelocityLimitsRequest()).Choice(
                        result =>
                        {
                            if (result != null && result.velocityLimits != null)
                            {
                                m_ptzSpeedLimits = result.velocityLimits.rotation;
                            }
                        },
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        }
                    );
                }
            }

            // Pan and tilt follow PositioningControl presence, but simultaneous pan/tilt is
            // reported false for every camera.
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsPanSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsTiltSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.ArePanTiltSimult, false);

            // Every zoom, iris and focus flag follows this single LensControl check.
            hasService = m_camera.HasService(PelcoServiceType.LensControl);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsZoomSupported,  hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsZoomTeleSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsZoomWideSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsIrisSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsIrisOpenSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsIrisCloseSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsFocusSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsFocusFarSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsFocusNearSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsAutoFocusSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsAutoIrisSupported, hasService);

            // From here hasService reflects ScriptControl, so the goto-position, preset and home
            // flags follow script support rather than positioning support.
            hasService = m_camera.HasService(PelcoServiceType.ScriptControl);

            if (hasService)
            {
                // Fixed ranges, not read from the camera: presets 1–8, patterns 1–8, tours 0–8.
                // They are reported only when the script service exists.
                entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.MinPresetNum, 1);
                entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.MinPatternNum, 1);
                entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.MinTourNum, 0);
                entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.MaxPresetNum, 8);
                entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.MaxPatternNum, 8);
                entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.MaxTourNum, 8);
            }

            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsGotoPositionSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsPresetAsPositionSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsGotoPresetSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsSetPresetSupported, hasService);
            // Replacing and stacking presets are reported unsupported for every camera.
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsReplacePresetSupported, false);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsStackingPresetSupported, false);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsVelocityMoveOnPresetSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsSetGetPtzUsesHomeSupported, hasService);
            entityCapsConfig.Capabilities.UpdateOrAdd(ParameterType.IsSetPtzUsesHomeSupported, hasService);
        }

        /// <summary>
        /// Queues the command and returns before it is sent; the camera call happens later in
        /// OnSendPtzCommand. A position request is answered before it returns.
        /// </summary>
        public IEnumerator<ITask> SendCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The lock is held for the whole method, including a position request's camera call,
            // so a queue turn cannot run meanwhile.
            using (CcrLock ccrLock = new CcrLock(m_ptzLock))
            {
                yield return ccrLock.Lock();

                // Trimming example: with [StartZoom, StopZoom, StartZoom] queued, a new StopZoom
                // finds 3 > 2, so all three are removed and only the new StopZoom is left for
                // zoom. Commands for other axes are untouched. With only 2 queued, nothing is
                // removed and the new one makes 3.
                if (m_ptzStartStopPairs.Any((pair) => pair.Key == sendCommandParams.CommandType || pair.Value == sendCommandParams.CommandType))
                {
                    KeyValuePair<CommandType, CommandType> commandPair = m_ptzStartStopPairs.First((pair) => pair.Key == sendCommandParams.CommandType || pair.Value == sendCommandParams.CommandType);

                    if (m_ptzThrottledCommands.Count((item) => item.CommandType == commandPair.Key || item.CommandType == commandPair.Value) > MaxNumberOfSimilarCommands)
                    {
                        m_ptzThrottledCommands.RemoveAll((item) => item.CommandType == commandPair.Key || item.CommandType == commandPair.Value);
                    }
                }

                // Runs with the caller's responseMsg and command so errors and coordinates reach
                // the caller; this request never enters the queue.
                if (sendCommandParams.CommandType == CommandType.OnUnitGetCurrentPosition)
                {
                    yield return new SafeIterativeTask(() => GetPosition(responseMsg, sendCommandParams));
                    yield break;
                }

                m_ptzThrottledCommands.Add(sendCommandParams);

                // Starts a drain chain only if none is running; a running chain picks up the new
                // command on a later turn.
                if (!m_processingCommands)
                {
                    m_processingCommands = true;
                    EnqueuePtzThrottlingTimer();
                }
            }
        }

        /// <summary>
        /// One queue turn: takes the oldest command, runs the matching camera call to completion,
        /// logs any failure, and schedules another turn if commands remain. Holding the lock across
        /// the camera call makes SendCommand wait for it.
        /// </summary>
        private IEnumerator<ITask> OnSendPtzCommand()
        {
            using (CcrLock ccrLock = new CcrLock(m_ptzLock))
            {
                yield return ccrLock.Lock();

                // After Dispose the turn sends nothing and schedules no further turn.
                if (m_isDisposed)
                {
                    yield break;
                }

                if (m_ptzThrottledCommands.Count > 0)
                {
                    // Oldest first: the head of the list is taken and removed.
                    Command ptzCommand = m_ptzThrottledCommands.FirstOrDefault();
                    m_ptzThrottledCommands.RemoveAt(0);
                    // A fresh response collects this command's fault; it goes no further than the
                    // error log below.
                    ResponseMsg responseMsg = new ResponseMsg();

                    switch (ptzCommand.CommandType)
                    {
                        case CommandType.StartPanTilt:
                        case CommandType.StopPanTilt:
                            yield return new SafeIterativeTask(() => PanTilt(responseMsg, ptzCommand));
                            break;
                        case CommandType.StartZoom:
                        case CommandType.StopZoom:
                            yield return new SafeIterativeTask(() => Zoom(responseMsg, ptzCommand));
                            break;
                        case CommandType.StartFocus:
                        case CommandType.StopFocus:
                            yield return new SafeIterativeTask(() => SetFocus(responseMsg, ptzCommand));
                            break;
                        case CommandType.StartIris:
                        case CommandType.StopIris:
                            yield return new SafeIterativeTask(() => SetIris(responseMsg, ptzCommand));
                            break;
                        case CommandType.OnUnitGetCurrentPosition:
                            yield return new SafeIterativeTask(() => GetPosition(responseMsg, ptzCommand));
                            break;
                        case CommandType.SpecificCommand:
                            int specificCommandCode = 0;
                            ParamValuePair paramValuePair;

                            // If the code is absent or not an integer, nothing is sent for this
                            // command.
                            if ((!ptzCommand.Params.TryGetValue(ParameterType.PtzSpecificCommandCode, out paramValuePair) ||
                                   !paramValuePair.TryGetIntValue(ref specificCommandCode)))
                            {
                                break;
                            }

                            // Only the four auto focus and auto iris codes lead to a camera call;
                            // other codes are dequeued and ignored.
                            switch ((PTZSpecificCommandCode)specificCommandCode)
                            {
                                case PTZSpecificCommandCode.AutoFocusOn:
                                case PTZSpecificCommandCode.AutoFocusOff:
                                    yield return new SafeIterativeTask(() => SetAutoFocus(responseMsg, (PTZSpecificCommandCode)specificCommandCode));
                                    break;
                                case PTZSpecificCommandCode.AutoIrisOn:
                                case PTZSpecificCommandCode.AutoIrisOff:
                                    yield return new SafeIterativeTask(() => SetAutoIris(responseMsg, (PTZSpecificCommandCode)specificCommandCode));
                                    break;
                            }
                            break;
                        default:
                            // Only types with a script name format reach the camera here; any
                            // other type is dequeued without a call.
                            if (m_ptzScriptCommandFormatPair.Keys.Contains(ptzCommand.CommandType))
                            {
                                yield return new SafeIterativeTask(() => StartScript(responseMsg, ptzCommand));
                            }

                            break;
                    }

                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error("PelcoVMS", m_camera.Guid, "Unable to execute PTZ Command ", ptzCommand.CommandType.ToString(), ": ", responseMsg.ResponseParams.StatusDetails);
                    }
                }

                // Clearing the flag when the queue is empty lets the next SendCommand start a
                // fresh chain.
                m_processingCommands = m_ptzThrottledCommands.Any();

                if (m_processingCommands)
                {
                    EnqueuePtzThrottlingTimer();
                }
            }
        }

        /// <summary>
        /// Queues one WaitForTimer, which waits for the interval token before running a turn.
        /// </summary>
        private void EnqueuePtzThrottlingTimer()
        {
            if (!m_isDisposed)
            {
                m_dispatcherQueue.Enqueue(new SafeIterativeTask(() => WaitForTimer()));
            }
        }

        /// <summary>
        /// Takes the token, which may mean waiting for the previous turn's timer, then runs one
        /// turn, then schedules the next token. Example: a turn starts at t=0 and its call takes 30
        /// ms, so the token arrives at 130 ms and the next turn cannot start earlier.
        /// </summary>
        private IEnumerator<ITask> WaitForTimer()
        {
            // A non-persistent receive consumes exactly one token.
            yield return Arbiter.Receive(false, m_timerPort, dateTime => { });
            yield return new SafeIterativeTask(() => OnSendPtzCommand());
            // Scheduled even when no further turn is queued, so a later chain finds a token
            // waiting once the interval has passed.
            m_dispatcherQueue.EnqueueTimer(new TimeSpan(0, 0, 0, 0, MinPtzCommandInterval), m_timerPort);
        }        

        /// <summary>
        /// Sends a rotation velocity with x and y set and z left unspecified. An axis without a
        /// speed parameter, or without cached limits, gets 0, so a stop command carrying no speeds
        /// sends 0,0.
        /// </summary>
        private IEnumerator<ITask> PanTilt(ResponseMsg responseMsg, Command ptzCommand)
        {
            using (PositioningControlPortTypeClientCcr positioningControlClient = new PositioningControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.PositioningControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                Velocity velocity = new Velocity();
                velocity.rotation = new Xyz();
                velocity.rotation.xSpecified = true;
                velocity.rotation.ySpecified = true;
                velocity.rotation.zSpecified = false;
                velocity.rotation.x = 0;

                int panSpeed = 0;

                if (ptzCommand.Params.TryGetValue(ParameterType.PTZMotor_PanSpeed, out ParamValuePair paramValuePair) &&
                    paramValuePair.TryGetIntValue(ref panSpeed) &&
                    m_ptzSpeedLimits != null &&
                    m_ptzSpeedLimits.xMinSpecified && m_ptzSpeedLimits.xMaxSpecified)
                {
                    // Maps the -100..100 request range onto -xMax..xMax. xMin must be specified,
                    // but the lower bound used is the negated xMax.
                    velocity.rotation.x = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100, 100, -m_ptzSpeedLimits.xMax, m_ptzSpeedLimits.xMax, panSpeed);
                }

                velocity.rotation.y = 0;

                int tiltSpeed = 0;

                if (ptzCommand.Params.TryGetValue(ParameterType.PTZMotor_TiltSpeed, out paramValuePair) &&
                    paramValuePair.TryGetIntValue(ref tiltSpeed) &&
                    m_ptzSpeedLimits != null &&
                    m_ptzSpeedLimits.yMinSpecified && m_ptzSpeedLimits.yMaxSpecified)
                {
                    // Same mapping for tilt, using -yMax..yMax.
                    velocity.rotation.y = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(-100, 100, -m_ptzSpeedLimits.yMax, m_ptzSpeedLimits.yMax, tiltSpeed);
                }

                // A success reply is ignored; only a fault changes responseMsg.
                yield return positioningControlClient.SetVelocityCcr(new SetVelocityRequest(velocity)).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }
        }

        private IEnumerator<ITask> Zoom(ResponseMsg responseMsg, Command ptzCommand)
        {
            using (LensControlPortTypeClientCcr lensControlClient = new LensControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.LensControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                uint direction = 0;
                if (ptzCommand.Params.TryGetValue(ParameterType.PtzZoomDirection, out ParamValuePair paramValuePair))
                {
                    // The string comparison is exact and case-sensitive: any value other than
                    // "wide" selects tele, and a missing parameter sends 0.
                    direction = paramValuePair.Value == "wide" ? ZoomWide : ZoomTele;
                }

                yield return lensControlClient.ZoomCcr(new ZoomRequest(direction)).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }
        }

        private IEnumerator<ITask> SetFocus(ResponseMsg responseMsg, Command ptzCommand)
        {
            using (LensControlPortTypeClientCcr lensControlClient = new LensControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.LensControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                uint direction = 0;
                if (ptzCommand.Params.TryGetValue(ParameterType.PtzFocusDirection, out ParamValuePair paramValuePair))
                {
                    // Exactly "near" selects near, any other value selects far, and a missing
                    // parameter sends 0.
                    direction = paramValuePair.Value == "near" ? FocusNear : FocusFar;
                }

                yield return lensControlClient.FocusCcr(new FocusRequest(direction)).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }
        }

        private IEnumerator<ITask> SetAutoFocus(ResponseMsg responseMsg, PTZSpecificCommandCode commandCode)
        {
            using (LensControlPortTypeClientCcr lensControlClient = new LensControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.LensControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                // Any code other than AutoFocusOn sends the off value.
                yield return lensControlClient.AutoFocusCcr(new AutoFocusRequest(commandCode == PTZSpecificCommandCode.AutoFocusOn ? AutoFocusOn : AutoFocusOff)).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }
        }

        private IEnumerator<ITask> SetIris(ResponseMsg responseMsg, Command ptzCommand)
        {
            using (LensControlPortTypeClientCcr lensControlClient = new LensControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.LensControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                uint direction = 0;
                if (ptzCommand.Params.TryGetValue(ParameterType.PtzIrisDirection, out ParamValuePair paramValuePair))
                {
                    // Exactly "close" selects close, any other value selects open, and a missing
                    // parameter sends 0.
                    direction = paramValuePair.Value == "close" ? IrisClose : IrisOpen;
                }

                yield return lensControlClient.IrisCcr(new IrisRequest(direction)).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }
        }

        private IEnumerator<ITask> SetAutoIris(ResponseMsg responseMsg, PTZSpecificCommandCode commandCode)
        {
            using (LensControlPortTypeClientCcr lensControlClient = new LensControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.LensControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                // Any code other than AutoIrisOn sends the off value.
                yield return lensControlClient.AutoIrisCcr(new AutoIrisRequest(commandCode == PTZSpecificCommandCode.AutoIrisOn ? AutoIrisOn : AutoIrisOff)).Choice(
                    result =>
                    {
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }
        }

        /// <summary>
        /// Reads the current rotation and copies the raw x, y and z into both the legacy and the
        /// unknown-space fields of the command's normalized coordinates.
        /// </summary>
        private IEnumerator<ITask> GetPosition(ResponseMsg responseMsg, Command ptzCommand)
        {
            Xyz position = null;

            using (PositioningControlPortTypeClientCcr positioningControlClient = new PositioningControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.PositioningControl), m_camera.ServiceBinding, m_camera.ConnectParams))
            {
                yield return positioningControlClient.GetPositionCcr(new GetPositionRequest()).Choice(
                    result =>
                    {
                        if (result != null && result.position != null)
                        {
                            position = result.position.rotation;
                        }
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    }
                );
            }

            // Coordinates are filled only when the call succeeded, all three axes are specified
            // and the command is a GetPositionCommand. A null reply leaves them untouched without
            // setting any error.
            if (responseMsg.IsOk() && position != null && position.xSpecified && position.ySpecified && position.zSpecified && ptzCommand is GetPositionCommand)
            {
                PtzNormalizedCoordinates coords = ((GetPositionCommand)ptzCommand).NormalizedCoordinates;
                coords.LegacyPanValue = position.x;
                coords.LegacyTiltValue = position.y;
                coords.LegacyZoomValue = position.z;
                // Context data is set to -1 on every filled position.
                coords.ContextDataValue = -1;
                coords.UnknownSpacePanValue = position.x;
                coords.UnknownSpaceTiltValue = position.y;
                coords.ZoomFactorValue = position.z;
            }
        }

        /// <summary>
        /// Builds the script name from the command's number and performs the script operation that
        /// matches the command type.
        /// </summary>
        private IEnumerator<ITask> StartScript(ResponseMsg responseMsg, Command ptzCommand)
        {
            int specificCommandCode = 0;

            if (ptzCommand.Params.TryGetValue(ParameterType.PtzSpecificCommandCode, out ParamValuePair paramValuePair) &&
                paramValuePair.TryGetIntValue(ref specificCommandCode))
            {
                // Example: SetAux with code 2 gives "AUXON2", and ClearAux with code 2 gives
                // "AUXOFF2".
                string scriptName = string.Format(m_ptzScriptCommandFormatPair[ptzCommand.CommandType], specificCommandCode);

                using (ScriptControlPortTypeClientCcr scriptControlClient = new ScriptControlPortTypeClientCcr(m_dispatcherQueue, m_camera.GetServiceUri(PelcoServiceType.ScriptControl), m_camera.ServiceBinding, m_camera.ConnectParams))
                {
                    switch (ptzCommand.CommandType)
                    {
                        // Going to a preset, starting a pattern and both aux operations all
                        // execute the named script.
                        case CommandType.OnUnitGotoPresetPosition:
                        case CommandType.OnUnitStartPTZPattern:
                        case CommandType.SetAux:
                        case CommandType.ClearAux:
                            yield return scriptControlClient.ExecuteScriptCcr(new ExecuteScriptRequest(scriptName)).Choice(
                                result =>
                                {
                                },
                                exception =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                }
                            );

                            break;
                        case CommandType.OnUnitDeletePresetPosition:
                            // Deleting a preset deletes its PRESET script.
                            yield return scriptControlClient.DeleteScriptCcr(new DeleteScriptRequest(scriptName)).Choice(
                                result =>
                                {
                                },
                                exception =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                }
                            );

                            break;
                        case CommandType.OnUnitStopPTZPattern:
                            // Stopping a pattern halts its PATTERN script; the second argument is
                            // passed as 0.
                            yield return scriptControlClient.HaltScriptCcr(new HaltScriptRequest(scriptName, 0)).Choice(
                                result =>
                                {
                                },
                                exception =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                }
                            );

                            break;
                        case CommandType.OnUnitSetPresetPosition:
                            // Setting a preset ends the PRESET script of that number.
                            yield return scriptControlClient.EndScriptCcr(new EndScriptRequest(scriptName)).Choice(
                                result =>
                                {
                                },
                                exception =>
                                {
                                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                                }
                            );

                            break;
                    }
                }
            }
            else
            {
                // Without a number no call is made; in a queue turn this error reaches the log in
                // OnSendPtzCommand.
                responseMsg.SetErrorInfo(StatusCode.UnknownError, string.Format("Pelco VMS PTZ command number is not present for command {0}", ptzCommand.CommandType));
            }
        }
    }
}
