/*
 * Queues pan/tilt, zoom, focus, preset and aux commands for one camera and sends them to the
 * Zalsanix SDK one at a time, with at least 300 ms between them. SendCommand adds commands to a
 * shared list under a CCR lock port. A timer-driven loop then runs WaitForTimer and
 * OnSendPtzCommand: it takes the first command, runs its handler, and keeps the lock until one
 * success or error item arrives on m_ptzPort. Handlers fill unmanaged buffers allocated in the
 * constructor and call PVDLL_Request on the message-pump dispatcher, which posts the outcome back.
 * Disposal takes the same lock before freeing those buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using System.Collections;
using System.Windows.Threading;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Cameras.Common.Parameters;

namespace LanleZa.ZalsanixSdk
{
    public class ZalsanixPTZ
    {
        private Guid m_unitGuid;
        private int m_cameraNumber;
        private Dispatcher m_msgPumpDispatcher;
        private DispatcherQueue m_ccrDispatcherQueue;
        /// <summary>
        /// Pending commands in arrival order, touched only while m_ptzLock is held; index 0 is the
        /// next one sent.
        /// </summary>
        private List<Command> m_ptzThrottledCommands;

        /// <summary>
        /// Serializes SendCommand, OnSendPtzCommand and DisposeUnderLock. OnSendPtzCommand keeps it
        /// until the device result arrives, so the shared native buffers are not rewritten while a
        /// request is in progress.
        /// </summary>
        private ILockPort m_ptzLock;
        /// <summary>
        /// True while a WaitForTimer/OnSendPtzCommand cycle is scheduled. SendCommand starts a new
        /// cycle only when this is false, so at most one cycle runs at a time.
        /// </summary>
        private bool m_processingCommands;
        /// <summary>
        /// Maps each Start command to its Stop command. Lookups match either side, so StartZoom and
        /// StopZoom fall into the same group.
        /// </summary>
        static private Dictionary<CommandType, CommandType> m_ptzStartStopPairs;

        /// <summary>
        /// When more than this many commands of one start/stop group are queued, SendCommand drops
        /// all of them before adding the new one.
        /// </summary>
        private const int MaxNumberOfSimilarCommands = 2;
        /// <summary>
        /// Milliseconds between the end of one command cycle and the next timer item, which lets
        /// the following command be taken.
        /// </summary>
        private const int MinPtzCommandInterval = 300;

        private uint m_applicationId = 0;
        private uint m_serverId = 0;

        private Port<DateTime> m_timerPort = new Port<DateTime>(); // Port for timer items. Use small interval between PTZ commands
        private PortSet<EmptyValue, string> m_ptzPort = new PortSet<EmptyValue, string>(); // Port for PTZ command results.

        /// <summary>
        /// Motion values for the COMMANDE request. Its fields persist between commands, so a zoom
        /// request also carries the last pan and tilt values, and the reverse. cTrans is not
        /// assigned anywhere in this class.
        /// </summary>
        ZalsanixSdkWrapper.PVDLL_S_Commande m_control = new ZalsanixSdkWrapper.PVDLL_S_Commande(0);
        private IntPtr m_pControlData;
        /// <summary>
        /// Byte count passed with m_pControlData, taken from the marshalled layout of the control
        /// struct.
        /// </summary>
        private static readonly UInt32 ControlDataSize = (UInt32)Marshal.SizeOf(typeof(ZalsanixSdkWrapper.PVDLL_S_Commande));

        /// <summary>
        /// Preset payload: preset number, camera number, then 0 to store or 1 to go to the preset.
        /// Three ints give the 12 bytes of PresetDataSize.
        /// </summary>
        private int[] m_presetData = new int[3];
        /// <summary>
        /// Holds two ints, the camera number and 0. They are written once in the constructor and
        /// reused for focus and stop requests.
        /// </summary>
        private IntPtr m_pActionData;
        private const UInt32 ActionDataSize = 8;

        private IntPtr m_pPresetData;
        private const UInt32 PresetDataSize = 12;

        /// <summary>
        /// Aux payload: function number, then camera number; two ints, 8 bytes.
        /// </summary>
        private int[] m_fonctionData = new int[2];
        private IntPtr m_pFonctionData;
        private const UInt32 FonctionDataSize = 8;

        /// <summary>
        /// 256-byte buffer passed to PVDLL_Request together with that size.
        /// </summary>
        private IntPtr m_message;
        private bool m_isDisposed;

        static ZalsanixPTZ()
        {
            m_ptzStartStopPairs = new Dictionary<CommandType, CommandType>();
            m_ptzStartStopPairs[CommandType.StartPanTilt] = CommandType.StopPanTilt;
            m_ptzStartStopPairs[CommandType.StartZoom] = CommandType.StopZoom;
            m_ptzStartStopPairs[CommandType.StartFocus] = CommandType.StopFocus;
            m_ptzStartStopPairs[CommandType.StartIris] = CommandType.StopIris;
        }

        /// <summary>
        /// Allocates every unmanaged buffer once, for the object's whole lifetime; only
        /// Dispose(false) frees them. cameraNumber must be non-negative, because Convert.ToUInt32
        /// throws OverflowException for a negative int.
        /// </summary>
        public ZalsanixPTZ(int cameraNumber,
                           uint applicationId,
                           uint serverId,
                           System.Guid unitGuid,
                           System.Windows.Threading.Dispatcher msgPumpDispatcher,
                           DispatcherQueue ccrDispatcherQueue)
        {
            m_unitGuid = unitGuid;
            m_cameraNumber = cameraNumber;
            m_control.uiMode = 1;
            m_control.uiNumCam = Convert.ToUInt32(cameraNumber);

            m_msgPumpDispatcher = msgPumpDispatcher;
            m_ccrDispatcherQueue = ccrDispatcherQueue;
            m_applicationId = applicationId;
            m_serverId = serverId;

            m_message = Marshal.AllocHGlobal(256);
            m_pControlData = Marshal.AllocHGlobal(Marshal.SizeOf(m_control));
            int[] actionData = new int[2] {cameraNumber, 0};
            m_pActionData = Marshal.AllocHGlobal((int)ActionDataSize);
            Marshal.Copy(actionData, 0, m_pActionData, actionData.Length);
            m_pPresetData = Marshal.AllocHGlobal((int)PresetDataSize);
            m_pFonctionData = Marshal.AllocHGlobal((int)FonctionDataSize);

            m_ptzLock = CcrLock.BuildLockPort();
            // Prepare PTZ command throttling policies
            m_ptzThrottledCommands = new List<Command>();

            m_processingCommands = false;
            // Prepare the ports to start the PTZ command throttler
            m_timerPort.Post(DateTime.MinValue);
        }

        /// <summary>
        /// Returns before anything is freed; the release runs later on the CCR queue. With the
        /// finalizer suppressed, that queued task is the only path that frees the buffers.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, this only schedules DisposeUnderLock. With false, from that task or
        /// from the finalizer, it frees each non-null buffer and sets m_isDisposed, which stops
        /// further command processing and timer scheduling. A second Dispose() queues another task,
        /// whose Dispose(false) finds m_isDisposed already set and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The buffers are freed only once the PTZ lock is held, so a request still in flight
            // gets its result first.
            if (disposing && !m_isDisposed)
            {
                m_ccrDispatcherQueue.Enqueue(new SafeIterativeTask(() => DisposeUnderLock()));
                return;
            }
            if (!m_isDisposed)
            {
                if (m_message != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_message);
                if (m_pActionData != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_pActionData);
                if (m_pControlData != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_pControlData);
                if (m_pFonctionData != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_pFonctionData);
                if (m_pPresetData != IntPtr.Zero)
                    Marshal.FreeHGlobal(m_pPresetData);

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Runs only when Dispose() was never called, and frees the buffers directly without taking
        /// the lock.
        /// </summary>
        ~ZalsanixPTZ()
        {
            Dispose(false);
        }

        /// <summary>
        /// Waits for the PTZ lock, which OnSendPtzCommand holds until the device reply arrives,
        /// before releasing the buffers.
        /// </summary>
        private IEnumerator<ITask> DisposeUnderLock()
        {
            using (CcrLock @lock = new CcrLock(m_ptzLock))
            {
                yield return @lock.Lock();
                Dispose(false);
            }
        }

        /// <summary>
        /// Only queues the command; it is sent later by the throttling loop. Example: the queue
        /// holds StartZoom, StopZoom, StartZoom (three, more than 2) and StopZoom arrives. All
        /// three are removed, so the queue ends with just StopZoom. With only two queued, nothing
        /// is removed and the new command becomes the third.
        /// </summary>
        public IEnumerator<ITask> SendCommand(Command sendCommandParams)
        {
            using (CcrLock @lock = new CcrLock(m_ptzLock))
            {
                yield return @lock.Lock();

                if (m_ptzStartStopPairs.Any(pair => pair.Key == sendCommandParams.CommandType ||
                                                               pair.Value == sendCommandParams.CommandType))
                {
                    var commandPair = m_ptzStartStopPairs.First(pair => pair.Key == sendCommandParams.CommandType ||
                                                                   pair.Value == sendCommandParams.CommandType);

                    if (m_ptzThrottledCommands.Count(item => item.CommandType == commandPair.Key ||
                                item.CommandType == commandPair.Value) > MaxNumberOfSimilarCommands)
                    {
                        m_ptzThrottledCommands.RemoveAll(item => item.CommandType == commandPair.Key ||
                            item.CommandType == commandPair.Value);
                    }
                }

                // A position query is dropped when one is already waiting, so at most one is
                // queued at a time.
                if (sendCommandParams.CommandType == CommandType.OnUnitGetCurrentPosition)
                {
                    if (m_ptzThrottledCommands.Any(command => command.CommandType == CommandType.OnUnitGetCurrentPosition))
                    {
                        yield break;
                    }
                }

                m_ptzThrottledCommands.Add(sendCommandParams);
                // Starts a cycle only when none is running; a running cycle picks up the new
                // command itself.
                if (!m_processingCommands)
                {
                    m_processingCommands = true;
                    EnqueuePtzThrottlingTimer();
                }
            }
        }

        /// <summary>
        /// Runs one command per call under the lock. Once disposed, it sends nothing and schedules
        /// no further cycle.
        /// </summary>
        IEnumerator<ITask> OnSendPtzCommand()
        {
            using (CcrLock @lock = new CcrLock(m_ptzLock))
            {
                yield return @lock.Lock();

                if(!m_isDisposed)
                {
                    if (m_ptzThrottledCommands.Count > 0)
                    {
                        // The count check above makes this the first queued command, never the
                        // default value.
                        Command executePtzCommand = m_ptzThrottledCommands.FirstOrDefault();
                        m_ptzThrottledCommands.RemoveAt(0);
                        switch (executePtzCommand.CommandType)
                        {
                            case CommandType.StartPanTilt:
                            case CommandType.StopPanTilt:
                                yield return new SafeIterativeTask(() => PanTilt(executePtzCommand));
                                break;
                            case CommandType.StopZoom:
                            case CommandType.StartZoom:
                                yield return new SafeIterativeTask(() => Zoom(executePtzCommand));
                                break;
                            case CommandType.StopFocus:
                                // Stopping focus sends no device request. It posts success
                                // straight away so the wait below completes.
                                m_ptzPort.Post(EmptyValue.SharedInstance);
                                break;
                            case CommandType.StartFocus:
                                yield return new SafeIterativeTask(() => SetFocus(executePtzCommand));
                                break;
                            case CommandType.StopIris:
                            case CommandType.StartIris:
                                yield return new SafeIterativeTask(() => SetIris(executePtzCommand));
                                break;
                            case CommandType.OnUnitGetCurrentPosition:
                                yield return new SafeIterativeTask(() => GetPosition());
                                break;
                            case CommandType.OnUnitSetPresetPosition:
                            case CommandType.OnUnitGotoPresetPosition:
                                yield return new SafeIterativeTask(() => HandlePreset(executePtzCommand));
                                break;
                            case CommandType.SetAux:
                                yield return new SafeIterativeTask(() => SetAux(executePtzCommand));
                                break;
                            case CommandType.SpecificCommand:
                                ParamValuePair specificCommandCode = new ParamValuePair();
                                int specificCommandNo = 0;
                                // The Specific1 parameter is read as an int and cast to
                                // PTZSpecificCommandCode. A missing or non-integer value posts an
                                // error instead.
                                if (executePtzCommand.Params.TryGetValue(ParameterType.Specific1, out specificCommandCode) &&
                                    specificCommandCode.TryGetIntValue(ref specificCommandNo))
                                {
                                    PTZSpecificCommandCode specificCommand = (PTZSpecificCommandCode)specificCommandNo;
                                    switch (specificCommand)
                                    {
                                        case PTZSpecificCommandCode.FocusNear:
                                        case PTZSpecificCommandCode.FocusFar:
                                            yield return new SafeIterativeTask(() => SetAutoFocus(specificCommand));
                                            break;
                                        case PTZSpecificCommandCode.IrisOpen:
                                        case PTZSpecificCommandCode.IrisClose:
                                            yield return new SafeIterativeTask(() => SetAutoIris(specificCommand));
                                            break;
                                        default:
                                            m_ptzPort.Post(String.Format("Specific command code not implemented: {0}", specificCommand));
                                            break;
                                    }
                                }
                                else
                                {
                                    m_ptzPort.Post("Specific command code not found");
                                }
                                break;
                            default:
                                m_ptzPort.Post(String.Format("Command not implemented"));
                                break;
                        }
                        // Waits for the single result of the branch above. Every branch posts
                        // exactly one success or error item, either directly or through
                        // SendRequestCommand. Without that item this wait would not end and the
                        // lock would stay held. Errors are only logged; the command is not
                        // retried.
                        yield return Arbiter.Choice(m_ptzPort,
                            _ =>
                            {

                            },
                            errorMsg =>
                            {
                                DebugTrace.Error("Zalsanix", m_unitGuid, "Unable to execute PTZ Command ", executePtzCommand.CommandType.ToString(), ": ", errorMsg);
                            });
                    }

                    // The cycle keeps going while commands remain. Otherwise the flag is cleared
                    // so the next SendCommand starts a new cycle.
                    m_processingCommands = m_ptzThrottledCommands.Any();

                    if (m_processingCommands)
                    {
                        EnqueuePtzThrottlingTimer();
                    }
                }
            }
        }

        private void EnqueuePtzThrottlingTimer()
        {
            if(!m_isDisposed)
                m_ccrDispatcherQueue.Enqueue(new SafeIterativeTask(() => WaitForTimer()));
        }

        IEnumerator<ITask> WaitForTimer()
        {
            // Consumes one timer item: the constructor's seed, or the one posted by the previous
            // cycle's EnqueueTimer.
            yield return Arbiter.Receive(false, m_timerPort, 
                dateTime =>
                {
                });

            yield return new SafeIterativeTask(OnSendPtzCommand);
            
            // Scheduled after the command task returns control here. The next WaitForTimer,
            // already enqueued by OnSendPtzCommand, waits on m_timerPort until this item arrives
            // 300 ms later.
            m_ccrDispatcherQueue.EnqueueTimer(TimeSpan.FromMilliseconds(MinPtzCommandInterval), m_timerPort);
        }

        /// <summary>
        /// PanStepDeg and TiltStepDeg set the pan and tilt speeds; a missing value means 0 for that
        /// axis. Tilt is negated, so tilt 10 gives cTilt -10. The values must fit in an sbyte,
        /// because Convert.ToSByte throws OverflowException outside -128..127.
        /// </summary>
        IEnumerator<ITask> PanTilt(Command ptzCommand)
        {
            {
                int panIntValue = 0;
                ParamValuePair panDirValue = new ParamValuePair();
                if (ptzCommand.Params.TryGetValue(ParameterType.PanStepDeg, out panDirValue) &&
                       panDirValue.TryGetIntValue(ref panIntValue))
                {
                    m_control.cPan = Convert.ToSByte(panIntValue);
                }
                else
                {
                    // No Pan direction specified - Stop Pan
                    m_control.cPan = 0;
                }

                int tiltIntValue = 0;
                ParamValuePair tiltDirValue = new ParamValuePair();
                if (ptzCommand.Params.TryGetValue(ParameterType.TiltStepDeg, out tiltDirValue) &&
                       tiltDirValue.TryGetIntValue(ref tiltIntValue))
                {
                    m_control.cTilt = Convert.ToSByte(-tiltIntValue);
                }
                else
                {
                    // No Tilt direction specified - Stop Tilt
                    m_control.cTilt = 0;
                }                
                // The current zoom value from m_control is sent along with the new pan and tilt.
                SendControlCommand();
            }
            yield break;
        }

        /// <summary>
        /// The presence of Step1 alone decides between moving and stopping. "wide" gives -5 and any
        /// other value gives 5, so StartZoom without Step1 sets zoom to 0.
        /// </summary>
        IEnumerator<ITask> Zoom(Command ptzCommand)
        {
            {
                ParamValuePair valuePair = new ParamValuePair();
                if (ptzCommand.Params.TryGetValue(ParameterType.Step1, out valuePair))
                {
                    m_control.cZoom = Convert.ToSByte((valuePair.Value == "wide") ? -5 : 5);
                }
                else
                {
                    // No zoom direction specified - STOP ZOOM
                    m_control.cZoom = 0;
                }

                SendControlCommand();
            }
            yield break;
        }

        /// <summary>
        /// Step4 "near" selects COMMANDE_FOCUSM and any other value COMMANDE_FOCUSP. Both send the
        /// camera-number action buffer. Without Step4 an error is posted.
        /// </summary>
        IEnumerator<ITask> SetFocus(Command ptzCommand)
        {
            {
                ParamValuePair valuePair = new ParamValuePair();
                if (ptzCommand.Params.TryGetValue(ParameterType.Step4, out valuePair))
                {
                    
                    ZalsanixSdkWrapper.CommandesTypes commandType;
                    if (valuePair.Value == "near")
                        commandType = ZalsanixSdkWrapper.CommandesTypes.COMMANDE_FOCUSM;
                    else
                        commandType = ZalsanixSdkWrapper.CommandesTypes.COMMANDE_FOCUSP;
                    SendRequestCommand(m_pActionData, ActionDataSize, commandType);
                }
                else
                {
                    // No focus direction specified
                    m_ptzPort.Post("No focus direction specified.");
                }


            }
            yield break;
        }

        /// <summary>
        /// Posts an error item so the wait in OnSendPtzCommand completes and the command is logged
        /// as failed.
        /// </summary>
        IEnumerator<ITask> SetAutoFocus(PTZSpecificCommandCode commandCode)
        {
            m_ptzPort.Post("Command not implemented");
            yield break;
        }

        IEnumerator<ITask> SetIris(Command ptzCommand)
        {
            m_ptzPort.Post("Command not implemented");
            yield break;
        }

        IEnumerator<ITask> SetAutoIris(PTZSpecificCommandCode commandCode)
        {
            m_ptzPort.Post("Command not implemented");
            yield break;
        }

        IEnumerator<ITask> GetPosition()
        {
            m_ptzPort.Post("Command not implemented");
            yield break;
        }

        /// <summary>
        /// Example: preset 5 on camera 2 with OnUnitGotoPresetPosition gives {5, 2, 1};
        /// OnUnitSetPresetPosition would give {5, 2, 0}.
        /// </summary>
        IEnumerator<ITask> HandlePreset(Command ptzCommand)
        {
            {
                int intValue = 0;

                ParamValuePair valuePair = new ParamValuePair();
                if (ptzCommand.Params.TryGetValue(ParameterType.Specific1, out valuePair) &&
                        valuePair.TryGetIntValue(ref intValue))
                {
                    m_presetData[0] = intValue;
                    m_presetData[1] = m_cameraNumber;
                    if(ptzCommand.CommandType == CommandType.OnUnitSetPresetPosition)
                        m_presetData[2] = 0; // goto preset disable
                    else
                        m_presetData[2] = 1; // goto preset enable
                    // The array is copied into the native buffer right before the request, because
                    // the buffer is reused by every preset command.
                    Marshal.Copy(m_presetData, 0, m_pPresetData, m_presetData.Length);
                    SendRequestCommand(m_pPresetData, PresetDataSize, ZalsanixSdkWrapper.CommandesTypes.COMMANDE_PRESET);
                }
                else
                {
                    // No preset number specified
                    m_ptzPort.Post("No command number specified.");
                }


            }
            yield break;
        }

        /// <summary>
        /// Example: Specific1 = 3 on camera 2 writes {3, 2} into the 8-byte function buffer.
        /// </summary>
        IEnumerator<ITask> SetAux(Command ptzCommand)
        {
            {
                int intValue = 0;
                ParamValuePair valuePair = new ParamValuePair();
                if (ptzCommand.Params.TryGetValue(ParameterType.Specific1, out valuePair) &&
                        valuePair.TryGetIntValue(ref intValue))
                {
                    m_fonctionData[0] = intValue;
                    m_fonctionData[1] = m_cameraNumber;
                    Marshal.Copy(m_fonctionData, 0, m_pFonctionData, m_fonctionData.Length);
                    SendRequestCommand(m_pFonctionData, FonctionDataSize, ZalsanixSdkWrapper.CommandesTypes.COMMANDE_FONCTION);
                }
                else
                {
                    // No fonction number specified
                    m_ptzPort.Post("No command number specified.");
                }


            }
            yield break;
        }

        /// <summary>
        /// When pan, tilt, zoom and cTrans are all zero, COMMANDE_STOP is sent with the action
        /// buffer. Example: StopPanTilt after zoom was stopped sends STOP. If zoom is still 5, it
        /// sends COMMANDE with zero pan and tilt and zoom 5.
        /// </summary>
        private void SendControlCommand()
        {
            if (m_control.cPan == 0 && m_control.cTilt == 0 && m_control.cZoom == 0 && m_control.cTrans == 0)
            {
                SendRequestCommand(m_pActionData, ActionDataSize, ZalsanixSdkWrapper.CommandesTypes.COMMANDE_STOP);
            }
            else
            {
                // Copies the current struct into the native buffer. Passing true makes
                // StructureToPtr release structures previously marshalled there first.
                Marshal.StructureToPtr(m_control, m_pControlData, true);
                SendRequestCommand(m_pControlData, ControlDataSize, ZalsanixSdkWrapper.CommandesTypes.COMMANDE);
            }
        }


        /// <summary>
        /// Returns at once. PVDLL_Request runs later on the message-pump dispatcher thread and
        /// reads the buffer at that point. The lock held by OnSendPtzCommand keeps the buffer
        /// unchanged until the result is posted.
        /// </summary>
        void SendRequestCommand(IntPtr dataPointer, uint dataSize, ZalsanixSdkWrapper.CommandesTypes commandType)
        {
            m_msgPumpDispatcher.BeginInvoke(new System.Action(() =>
            {
                bool posted = false;
                try
                {
                    if (ZalsanixSdkWrapper.PVDLL_Request(m_applicationId, m_serverId, commandType, dataPointer, dataSize, m_message, 256))
                    {
                        m_ptzPort.Post(EmptyValue.SharedInstance);
                    }
                    else
                    {
                        m_ptzPort.Post("PVDLL_Request returned false.");
                    }
                    // Marks the result as posted, so an exception raised after this point does not
                    // post a second item.
                    posted = true;
                }
                catch (Exception e)
                {
                    if (!posted)
                    {
                        m_ptzPort.Post(e.Message);
                    }
                }
            }));
        }
    }
}
