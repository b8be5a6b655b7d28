/*
 * Drives one connection to a Digipryn unit through the native PVDLL calls, with each operation
 * written as a CCR iterator. An operation queues its native call on MsgPumpDispatcher, which posts
 * either EmptyValue for success or a MessagesTypes value for failure to the shared m_syncPort. The
 * iterator waits on an Arbiter.Choice over that port and then calls its return delegate. A
 * background data flow thread waits on ten named events handed to the native connect: connection,
 * login failure and status refresh results reach waiting iterators through the same port, and
 * picture events pull frames for streaming cameras into VideoWrapper. Frames pushed through the
 * static CallbackPicture are routed to their client by server ID, and live channels come from a
 * tracker shared by every client; Start must run before Connect, InitializeChannels before any
 * live video call, and Disconnect ends in Stop.
 */
using DigiprynSdkWrapper = LanleZa.ZalsanixSdk.ZalsanixSdkWrapper;
using DigiprynPTZ = LanleZa.ZalsanixSdk.ZalsanixPTZ;
using DigiprynHelpers = LanleZa.ZalsanixHelpers;
namespace LanleZa.DigiprynSdk
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Threading;
    using Dispatcher = System.Windows.Threading.Dispatcher;
    using static DigiprynSdkWrapper;
    using SyteVan;
    using Microsoft.Ccr.Core;
    using Lantedor.Memory;
    using UnitDriverBase;
    using UnitDriverCommon;

    #region DigiprynSdkClient

    internal class DigiprynSdkClient
    {
        /// <summary>
        /// Also written into uiNumChannel as the marker for a camera that holds no channel, and
        /// sizes the shared tracker.
        /// </summary>
        private const int MaxNumberOfChannels = 100; // Digipryn reports a maximum of 100 channels.

        /// <summary>
        /// Maps the server ID from PVDLL_Connect to its client so the static picture callback can
        /// find it; an entry is added on the CONNECTION event and removed at the start of
        /// Disconnect.
        /// </summary>
        private static readonly ConcurrentDictionary<uint, DigiprynSdkClient> s_sdkClientMap = new();
        /// <summary>
        /// Being static, the delegate stays reachable for as long as the type is loaded; it
        /// forwards each picture to the client registered for that server ID.
        /// </summary>
        public static DigiprynSdkWrapper.CallbackPicture s_callbackPicture = new(CallbackPicture);
        /// <summary>
        /// Shared by every client in the process, so the channels form one process-wide pool;
        /// RequestLiveVideo takes one, and StopLiveVideo or Stop gives it back.
        /// </summary>
        private static readonly ChannelsTracker s_channelTracker = new(MaxNumberOfChannels);

        /// <summary>
        /// Filled in place by PVDLL_GetStatus in GetStatus; GetSerialNumber reads uiSerialNumber
        /// from it.
        /// </summary>
        private PVDLL_S_System_Status m_systemStatus;
        private Guid m_unitGuid;
        private ConnectParams m_connectParams;
        /// <summary>
        /// Raw handles of m_eventWaitHandles in the same order, passed to PVDLL_Connect; they stay
        /// valid only while those EventWaitHandle objects stay open.
        /// </summary>
        private IntPtr[] m_eventHandlers;
        private EventWaitHandle[] m_eventWaitHandles;
        /// <summary>
        /// Loop condition of DataFlow; cleared by Stop, by a login failure message, or by a
        /// ThreadAbortException.
        /// </summary>
        private bool m_fDataFlowThreadInProgress;
        private bool m_fLoggedIn;
        /// <summary>
        /// Set by Connect and GetSerialNumber before their native request; DataFlow clears it on
        /// the first matching event, so only that event posts a result to m_syncPort.
        /// </summary>
        private bool m_fWaitingForEvent;
        /// <summary>
        /// Server ID returned by PVDLL_Connect; it names this connection in every later native call
        /// and is the key in s_sdkClientMap.
        /// </summary>
        private uint m_iIDServer;
        /// <summary>
        /// One port for all operations: EmptyValue means success, and a MessagesTypes value carries
        /// a failure. A Choice takes whichever message comes first, so only one operation should
        /// wait on it at a time.
        /// </summary>
        private PortSet<EmptyValue, MessagesTypes> m_syncPort;
        private Thread m_threadDataFlow;
        /// <summary>
        /// Buffer of 256 unmanaged bytes for native error text, allocated in Connect and freed in
        /// Stop.
        /// </summary>
        private IntPtr m_pMessage;
        private uint m_license;
        /// <summary>
        /// PTZ controllers created on first use by SendPTZCommand, one per camera caps Guid, and
        /// disposed in Stop.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DigiprynPTZ> m_ptzMap = new();
        /// <summary>
        /// Keyed by camera index, not by channel number; true while live video is requested for
        /// that camera. Only the indexes set by FillVideoPictureArray exist.
        /// </summary>
        private readonly ConcurrentDictionary<uint, bool> m_streamingChannels = new();
        /// <summary>
        /// Supplies the frame copies that processFrame hands to the dispatcher; each buffer is
        /// released after VideoWrapper has read it.
        /// </summary>
        private readonly MemoryBufferPool m_bufferPool = new("DigiprynSDKClient Buffer Pool");

        #region Constructors

        /// <summary>
        /// License is assigned while m_connectParams is still null, so its setter skips building
        /// ConnectionParameters; the ConnectParams assignment below builds it once, with the
        /// license already in place. CreateEventHandlers must come after that assignment because it
        /// reads m_connectParams.IPv4.
        /// </summary>
        public DigiprynSdkClient(ConnectParams connectParams)
        {
            m_pMessage = IntPtr.Zero;
            m_unitGuid = Guid.Empty;
            License = connectParams.License;
            Applicationid = 900;
            m_iIDServer = 0;
            m_fLoggedIn = false;
            IsBadLicense = false;

            // Empty until InitializeChannels sizes both arrays; any camera index used by the live
            // video calls needs that call first.
            CurrentVideoPicture = new PVDLL_S_Picture[0];
            StreamingVideoPicture = new PVDLL_S_Picture[0];
            m_systemStatus = new PVDLL_S_System_Status(0);
            VideoWrapper = new SyteVan();
            m_syncPort = new PortSet<EmptyValue, MessagesTypes>();

            ConnectParams = connectParams;
            CreateEventHandlers();
        }
        #endregion

        #region Public Properties

        public PVDLL_S_Connect ConnectionParameters { get; set; }

        public uint Applicationid { get; set; }

        public SyteVan VideoWrapper { get; set; }

        public Dispatcher MsgPumpDispatcher { get; set; }

        public DispatcherQueue CCRDispatcherQueue { get; set; }

        public PVDLL_S_Picture[] CurrentVideoPicture { get; set; }

        public PVDLL_S_Picture[] StreamingVideoPicture { get; set; }

        public bool IsBadLicense { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Setting the license rebuilds ConnectionParameters from the current connection settings,
        /// so the next Connect uses it; with no ConnectParams yet, only the field changes.
        /// </summary>
        public uint License
        {
            get
            {
                return m_license;
            }
            set
            {
                m_license = value;
                if (ConnectParams != null)
                {
                    ConnectionParameters = new PVDLL_S_Connect(m_connectParams.IPv4, m_connectParams.ControlPort, m_connectParams.UserName, m_connectParams.Password, "", 0 , License , 0, "", "", "", "", 0, (int)CAST_Type_Protocol.SOAP);
                }
            }
        }

        /// <summary>
        /// Setting non-null settings rebuilds ConnectionParameters with the current License;
        /// setting null leaves the previous ConnectionParameters in place.
        /// </summary>
        public ConnectParams ConnectParams
        {
            get
            {
                return m_connectParams;
            }
            set
            {
                m_connectParams = value;
                if (ConnectParams != null)
                {
                    ConnectionParameters = new PVDLL_S_Connect(m_connectParams.IPv4, m_connectParams.ControlPort, m_connectParams.UserName, m_connectParams.Password, "", 0 , License , 0, "", "", "", "", 0, (int)CAST_Type_Protocol.SOAP);
                }
            }
        }

        public bool LoggedIn
        {
            get
            {
                return m_fLoggedIn;
            }
        }

        public Guid UnitGuid
        {
            get
            {
                return m_unitGuid;
            }
            set
            {
                m_unitGuid = value;
            }
        }

        public delegate void ConnectReturnDelegate(bool success, MessagesTypes msg);

        /// <summary>
        /// Start must already be running the data flow thread, because success only arrives through
        /// its CONNECTION event. If PVDLL_Connect returns false, MSG_NO_MSG is posted at once and
        /// the callback gets (false, MSG_NO_MSG). If it returns true, DataFlow later posts
        /// EmptyValue on CONNECTION, giving (true, MSG_NO_MSG), or a message code from a MESSAGE
        /// event, giving (false, code) and ending the data flow loop.
        /// </summary>
        public IEnumerator<ITask> Connect(ConnectReturnDelegate connectReturnDelegate)
        {
            // Error text buffer used by every later native call of this client; Stop frees it.
            m_pMessage = Marshal.AllocHGlobal(256);
            // Set before the native call is queued, so a CONNECTION or MESSAGE event raised during
            // the call is already taken as its answer.
            m_fWaitingForEvent = true;
            MsgPumpDispatcher.BeginInvoke(() =>
            {
                if (!PVDLL_Connect(Applicationid, out m_iIDServer, ConnectionParameters, m_eventHandlers, m_pMessage, 256))
                {
                    m_fWaitingForEvent = false;
                    m_syncPort.Post(MessagesTypes.MSG_NO_MSG);
                }
            });

            bool success = false;
            MessagesTypes message = MessagesTypes.MSG_NO_MSG;
            yield return Arbiter.Choice(m_syncPort,
                delegate(EmptyValue e) { success = true; },
                delegate(MessagesTypes m) { message = m; }
            );

            connectReturnDelegate(success, message);
        }

        public delegate void GetVideoInputsStatusReturnDelegate(Dictionary<int, bool> videoInputsStatus);

        /// <summary>
        /// Reads the system parameters and reports, for each entry of uiVideoState, whether its
        /// status is at least STATUS_ON, keyed by position from 0. For example, a third entry at or
        /// above STATUS_ON yields key 2 set to true. On failure the native error text is logged and
        /// the callback receives an empty dictionary.
        /// </summary>
        public IEnumerator<ITask> GetVideoInputsStatus(GetVideoInputsStatusReturnDelegate returnDelegate)
        {
            Dictionary<int, bool> videoInputsStatus = new Dictionary<int, bool>();

            MsgPumpDispatcher.BeginInvoke(() =>
            {
                var ptr = new PVDLL_S_System_Parameters(0);
                // The dictionary is built on the dispatcher thread before the post, so it is
                // complete when the Choice below resumes.
                if (PVDLL_GetParameters(Applicationid, m_iIDServer, ref ptr, m_pMessage, 256))
                {
                    // Build videoInputs dictionary: index->first video input, status->true or false
                    videoInputsStatus = ptr.uiVideoState.Select((status, index) => new { index, status})
                        .ToDictionary(videoStatus => videoStatus.index,
                            videoStatus => videoStatus.status >= (uint)GeCAST_Channel_Status.STATUS_ON);

                    m_syncPort.Post(EmptyValue.SharedInstance);
                }
                else
                    m_syncPort.Post(MessagesTypes.MSG_NO_MSG);
            });

            yield return Arbiter.Choice(m_syncPort,
                delegate(EmptyValue e) { },
                delegate(MessagesTypes m)
                {
                    string str = Marshal.PtrToStringAnsi(m_pMessage);
                    DebugTrace.Error("Digipryn", m_unitGuid,
                        DigiprynHelpers.BuildTraceString("PVDLL_GetParameters failed. " + str, m_unitGuid));
                }
            );

            returnDelegate(videoInputsStatus);
        }

        /// <summary>
        /// Creates ten auto-reset named events whose positions must match TH_EventTypes, since
        /// DataFlow casts the WaitAny index straight to that enum. Each name includes the process
        /// ID, a fresh Guid and the unit address, so no two clients or processes share an event.
        /// </summary>
        public void CreateEventHandlers()
        {
            m_eventHandlers = new IntPtr[10];

            List<EventWaitHandle> eventWaitHandles = new List<EventWaitHandle>();
            // The doubled braces survive the first Format as a {0} placeholder, giving
            // "{0}<pid>_<guid>_<address>"; each line below fills {0} with the event name, for
            // example "Message<pid>_<guid>_<address>".
            string uniqueEventNameFormat = string.Format(CultureInfo.InvariantCulture, "{{0}}{0}_{1}_{2}", Process.GetCurrentProcess().Id, Guid.NewGuid(), m_connectParams.IPv4);
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Message")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Connection")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Picture")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Replay")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Info")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Alarm")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "Audio")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "unused")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(CultureInfo.InvariantCulture, uniqueEventNameFormat, "unused2_")));
            eventWaitHandles.Add(new EventWaitHandle(false, EventResetMode.AutoReset, string.Format(uniqueEventNameFormat, "Killer")));
            m_eventWaitHandles = eventWaitHandles.ToArray();

            // Handles are taken in list order, so m_eventHandlers[i] and m_eventWaitHandles[i]
            // always name the same event.
            for (var i = 0; i < m_eventWaitHandles.Length; i++)
                m_eventHandlers[i] = m_eventWaitHandles[i].SafeWaitHandle.DangerousGetHandle();
        }

        /// <summary>
        /// Runs on the thread made by Start until m_fDataFlowThreadInProgress is cleared, turning
        /// native event signals into results on m_syncPort and frame fetches on the dispatcher.
        /// Events with no case below are consumed by the wait and ignored.
        /// </summary>
        public unsafe void DataFlow(object oData)
        {
            while (m_fDataFlowThreadInProgress)
            {
                try
                {
                    // The 100 ms timeout makes the loop recheck its flag, so Stop's Join returns
                    // within about that long after clearing it. When several events are set,
                    // WaitAny returns the lowest index.
                    int iEvent = WaitHandle.WaitAny(m_eventWaitHandles, 100);
                    if (iEvent == WaitHandle.WaitTimeout)
                        continue;

                    // Valid only because the handle order in CreateEventHandlers matches the enum
                    // values.
                    TH_EventTypes eventType = (TH_EventTypes)iEvent;
                    switch (eventType)
                    {
                        case TH_EventTypes.MESSAGE:
                            uint msgCode = 0;
                            if (PVDLL_GetMessage(Applicationid, m_iIDServer, out msgCode, m_pMessage, 256))
                            {
                                // A message ends the wait only while a Connect is pending and not
                                // yet logged in; it then counts as a login failure, so the loop is
                                // told to end as well.
                                if (m_fWaitingForEvent && !m_fLoggedIn)
                                {
                                    m_fWaitingForEvent = false;
                                    m_fLoggedIn = false;
                                    m_fDataFlowThreadInProgress = false;
                                    // A license rejection sets IsBadLicense, which a later
                                    // successful CONNECTION clears.
                                    if (msgCode == (uint)MessagesTypes.MSG_CONN_LICENSE_USER)
                                    {
                                        IsBadLicense = true;
                                        DebugTrace.Info("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString("The license was invalid. A new license must be entered in the unit properties tab.", m_unitGuid, m_connectParams));
                                        m_syncPort.Post(MessagesTypes.MSG_CONN_LICENSE_USER);
                                    }
                                    else
                                    {
                                        string str = Marshal.PtrToStringAnsi(m_pMessage);
                                        DebugTrace.Info("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString("Connection Failed. " + str, m_unitGuid, m_connectParams));
                                        // Any other code is passed on as the failure MessagesTypes
                                        // that Connect hands to its callback.
                                        m_syncPort.Post((MessagesTypes)msgCode);
                                    }
                                }
                            }
                            break;

                        case TH_EventTypes.CONNECTION:
                            // Only a pending Connect is answered; a CONNECTION event while nothing
                            // is waiting is ignored.
                            if (m_fWaitingForEvent)
                            {
                                IsBadLicense = false;
                                m_fLoggedIn = true;
                                m_fWaitingForEvent = false;
                                s_sdkClientMap[m_iIDServer] = this; // store mapping for lifetime of channel
                                m_syncPort.Post(EmptyValue.SharedInstance);
                            }
                            break;

                        case TH_EventTypes.PICTURE:
                            // Checks each camera marked streaming and queues one PVDLL_Picture per
                            // camera on the dispatcher, where the native fetch is made.
                            for (uint channel = 0; channel < StreamingVideoPicture.Length; channel++)
                            {
                                if (m_streamingChannels.ContainsKey(channel) && m_streamingChannels[channel])
                                {
                                    // The for variable is shared across iterations, so a copy is
                                    // captured; otherwise each lambda could see a later value.
                                    var channelNumberClosure = channel;
                                    MsgPumpDispatcher.BeginInvoke(() =>
                                    {
                                        // Comparing picture numbers before and after the call
                                        // skips forwarding when the SDK returns the same frame
                                        // again.
                                        uint uiPictureNumberBeforeCallingDigipryn = StreamingVideoPicture[channelNumberClosure].uiPictureNumber;

                                        if (PVDLL_Picture(Applicationid, m_iIDServer, ref StreamingVideoPicture[channelNumberClosure]))
                                        {
                                            if (StreamingVideoPicture[channelNumberClosure].uiPictureNumber != uiPictureNumberBeforeCallingDigipryn) // new data available
                                            {
                                                VideoWrapper.OnReceiveData(StreamingVideoPicture[channelNumberClosure].pData, StreamingVideoPicture[channelNumberClosure].uiLen, channelNumberClosure);
                                            }
                                        }
                                    });
                                }
                            }

                            break;

                        // Answers whichever request set m_fWaitingForEvent, as GetSerialNumber
                        // does before its status refresh.
                        case TH_EventTypes.STATUS:
                            {
                                // Send back the status after a refresh status is sent.
                                if (m_fWaitingForEvent)
                                {
                                    m_fWaitingForEvent = false;
                                    m_syncPort.Post(EmptyValue.SharedInstance);
                                }
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop goes on; only a ThreadAbortException clears
                    // the flag.
                    int threadId = Thread.CurrentThread.ManagedThreadId;
                    DebugTrace.Error("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(string.Format (CultureInfo.CurrentCulture, "ThreadException : ID {0}, {1} ", threadId, ex.Message), m_unitGuid, m_connectParams));
                    if (ex is ThreadAbortException)
                        m_fDataFlowThreadInProgress = false;
                }
            }
        }

        /// <summary>
        /// Removing the map entry first stops CallbackPicture from routing further frames to this
        /// client before the native disconnect. The native result is waited for but not reported;
        /// the client is then marked logged out and stopped, which frees the message buffer and
        /// releases channels.
        /// </summary>
        public IEnumerator<ITask> Disconnect()
        {
            s_sdkClientMap.TryRemove(m_iIDServer, out _);

            IsBadLicense = false;
            MsgPumpDispatcher.BeginInvoke(() =>
            {
                if (PVDLL_Disconnect(Applicationid, m_iIDServer, m_pMessage, 256))
                    m_syncPort.Post(EmptyValue.SharedInstance);
                else
                    m_syncPort.Post(MessagesTypes.MSG_NO_MSG);
            });

            yield return Arbiter.Choice(m_syncPort,
                delegate(EmptyValue e) { },
                delegate(MessagesTypes m) { }
            );

            m_fLoggedIn = false;
            Stop();
        }

        public delegate void GetStatusReturnDelegate(bool success);

        /// <summary>
        /// Refreshes m_systemStatus in place through PVDLL_GetStatus and reports only whether the
        /// call succeeded; callers read the fields afterwards, as GetSerialNumber does.
        /// </summary>
        public IEnumerator<ITask> GetStatus(GetStatusReturnDelegate getStatusReturnDelegate)
        {
            MsgPumpDispatcher.BeginInvoke(() =>
            {
                if (PVDLL_GetStatus(Applicationid, m_iIDServer, ref m_systemStatus, m_pMessage, 256))
                {
                    m_syncPort.Post(EmptyValue.SharedInstance);
                }
                else
                {
                    m_syncPort.Post(MessagesTypes.MSG_NO_MSG);
                }
            });

            bool success = false;
            yield return Arbiter.Choice(m_syncPort,
                delegate(EmptyValue e) { success = true; },
                delegate(MessagesTypes m) { }
            );

            getStatusReturnDelegate(success);
        }

        /// <summary>
        /// Takes a channel from the shared tracker for the camera at index cameraNumber, copies
        /// that camera's settings into StreamingVideoPicture and asks the unit for live video. On
        /// success the camera is marked streaming, so picture events and callbacks deliver its
        /// frames; on failure the channel goes back to the tracker and the marker is restored. If
        /// the tracker has no free channel, only an error is logged.
        /// </summary>
        public IEnumerator<ITask> RequestLiveVideo(uint cameraNumber)
        {
            DebugTrace.Info("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString("Requesting live video.",
                m_unitGuid, cameraNumber));

            int channelNumber;
            if (s_channelTracker.RequestChannel(out channelNumber))
            {
                CurrentVideoPicture[cameraNumber].uiNumChannel = (uint)channelNumber;

                // Native calls fill the streaming copy, so the settings in CurrentVideoPicture
                // stay as configured.
                CurrentVideoPicture[cameraNumber].CopyTo(ref StreamingVideoPicture[cameraNumber]);

                MsgPumpDispatcher.BeginInvoke(() =>
                {
                    // Resetting to 0 gives the picture number comparisons in DataFlow and
                    // processFrame a known starting point.
                    StreamingVideoPicture[cameraNumber].uiPictureNumber = 0;
                    // The native request takes a pointer, so the struct is marshalled into
                    // unmanaged memory that is freed after the call.
                    var ptrPVDLL_Picture = Marshal.AllocHGlobal(Marshal.SizeOf(StreamingVideoPicture[cameraNumber]));
                    Marshal.StructureToPtr(StreamingVideoPicture[cameraNumber], ptrPVDLL_Picture, true);
                    if (PVDLL_Request(Applicationid, m_iIDServer, CommandesTypes.LIVE, ptrPVDLL_Picture,
                        0, m_pMessage, 255))
                    {
                        m_streamingChannels[cameraNumber] = true;
                    DebugTrace.Info("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(
                    "Requesting live video succeeded.", m_unitGuid, cameraNumber, channelNumber));
                }
                    else
                    {
                        s_channelTracker.ReleaseChannel((int)CurrentVideoPicture[cameraNumber].uiNumChannel);
                        CurrentVideoPicture[cameraNumber].uiNumChannel = MaxNumberOfChannels; // no channel assigned
                        DebugTrace.Error("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(
                            "Requesting live video failed. PVDLL_Request for live returned false.", m_unitGuid, cameraNumber, channelNumber));
                    }
                    // Posted on both outcomes, so the iterator only waits for completion and
                    // reports no result.
                    m_syncPort.Post(EmptyValue.SharedInstance);
                    Marshal.FreeHGlobal(ptrPVDLL_Picture);
                });
                yield return Arbiter.Choice(m_syncPort,
                    delegate(EmptyValue e) { },
                    delegate(MessagesTypes m) { }
                );
            }
            else
                DebugTrace.Error("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(
                    "Requesting live video failed. No more available channels.", m_unitGuid, cameraNumber));
        }

        /// <summary>
        /// Starts the data flow thread that Connect and GetSerialNumber need for their results; the
        /// iterator itself finishes at once.
        /// </summary>
        public IEnumerator<ITask> Start()
        {
            m_fDataFlowThreadInProgress = true;
            m_threadDataFlow = new Thread(DataFlow) { IsBackground = true };
            // The data flow thread is a background thread, so it never keeps the process alive.
            // Stop clears the flag and then waits for the thread to end.
            m_threadDataFlow.SetApartmentState(ApartmentState.STA);
            m_threadDataFlow.Start(this);

            yield break;
        }

        /// <summary>
        /// Ends the data flow thread, frees the message buffer, disposes the PTZ controllers and
        /// hands each camera's channel back to the shared tracker. Join is skipped when Stop runs
        /// on the data flow thread itself, since a thread cannot wait for its own end.
        /// </summary>
        public void Stop()
        {
            m_fDataFlowThreadInProgress = false;
            if (m_threadDataFlow != null && m_threadDataFlow != Thread.CurrentThread)
                m_threadDataFlow.Join();

            if (m_pMessage != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_pMessage);
                m_pMessage = IntPtr.Zero;
            }

            foreach (DigiprynPTZ ptzCaps in m_ptzMap.Values)
                ptzCaps.Dispose();
            m_ptzMap.Clear();

            foreach (var picture in CurrentVideoPicture)
                s_channelTracker.ReleaseChannel((int)picture.uiNumChannel);
        }

        /// <summary>
        /// Does nothing unless the camera is marked streaming. The index must be one set by
        /// FillVideoPictureArray, because the dictionary indexer throws for an unknown key. The
        /// channel is released and the marker restored whether or not the native stop succeeds.
        /// </summary>
        public IEnumerator<ITask> StopLiveVideo(uint cameraNumber)
        {
            if (m_streamingChannels[cameraNumber])
            {
                DebugTrace.Info("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString("Stopping live video",
                            m_unitGuid, cameraNumber, (int)CurrentVideoPicture[cameraNumber].uiNumChannel));

                // no more frames come in, but it doesn't indicate that anything running gets cancelled or that the latest
                // frame doesn't get mixed in
                m_streamingChannels[cameraNumber] = false;
                MsgPumpDispatcher.BeginInvoke(() =>
                {
                    var ptrPVDLL_Picture = Marshal.AllocHGlobal(Marshal.SizeOf(StreamingVideoPicture[cameraNumber]));
                    Marshal.StructureToPtr(StreamingVideoPicture[cameraNumber], ptrPVDLL_Picture, true);
                    if (!PVDLL_Request(Applicationid, m_iIDServer, CommandesTypes.LIVE_STOP,
                        ptrPVDLL_Picture, StreamingVideoPicture[cameraNumber].uiLen, m_pMessage, 255))
                    {
                        DebugTrace.Error("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(
                            "Stopping live video failed. PVDLL_Request for LiveStop returned false.", m_unitGuid, cameraNumber, (int)CurrentVideoPicture[cameraNumber].uiNumChannel));
                    }
                    s_channelTracker.ReleaseChannel((int)CurrentVideoPicture[cameraNumber].uiNumChannel);
                    CurrentVideoPicture[cameraNumber].uiNumChannel = MaxNumberOfChannels; // no channel assigned
                    m_syncPort.Post(EmptyValue.SharedInstance);
                    Marshal.FreeHGlobal(ptrPVDLL_Picture);
                });
                yield return Arbiter.Choice(m_syncPort,
                   delegate(EmptyValue e) { },
                   delegate(MessagesTypes m) { }
               );
            }
        }

        /// <summary>
        /// Each controller keeps the server ID current when it was created and stays in m_ptzMap
        /// until Stop disposes it.
        /// </summary>
        public IEnumerator<ITask> SendPTZCommand(EntityCaps ptzCaps, Command sendCommandParams)
        {
            // create the PTZ controller on command, post-init is too early,
            // the GetProperty that reads about presets might be too slow
            if (!m_ptzMap.ContainsKey(ptzCaps.Guid))
                m_ptzMap[ptzCaps.Guid] = new DigiprynPTZ((int)ptzCaps.NumberZeroBased, Applicationid, m_iIDServer, m_unitGuid, MsgPumpDispatcher, CCRDispatcherQueue);

            yield return new SafeIterativeTask(() => m_ptzMap[ptzCaps.Guid].SendCommand(sendCommandParams));
        }

        /// <summary>
        /// Replaces both picture arrays with numberOfChannels entries and fills in the defaults;
        /// any camera index later passed to the live video calls must be below numberOfChannels.
        /// </summary>
        public void InitializeChannels(int numberOfChannels)
        {
            CurrentVideoPicture = new PVDLL_S_Picture[numberOfChannels];
            StreamingVideoPicture = new PVDLL_S_Picture[numberOfChannels];

            FillVideoPictureArray();
        }

        public delegate void GetSerialNumberReturnDelegate(bool success, uint serialNumber);

        /// <summary>
        /// Works in two steps: a STATUS_REFRESH request, answered by a STATUS event in DataFlow,
        /// then GetStatus to read the refreshed m_systemStatus. If the refresh request fails,
        /// MSG_NO_MSG ends the wait and the callback gets false with whatever serial number
        /// m_systemStatus held before.
        /// </summary>
        public IEnumerator<ITask> GetSerialNumber(GetSerialNumberReturnDelegate getSerialNumberReturnDelegate)
        {
            m_fWaitingForEvent = true; // Event TH_EventTypes.STATUS. Serial number and firmware version are there.
            MsgPumpDispatcher.BeginInvoke(() =>
            {
                // The input block is two zero ints copied to unmanaged memory, which is freed
                // after the call.
                int[] array = new int[2];
                var InputParam = Marshal.AllocHGlobal(array.Length * Marshal.SizeOf(typeof(int)));
                Marshal.Copy(array, 0, InputParam, array.Length);
                if (PVDLL_Request(Applicationid, m_iIDServer, CommandesTypes.STATUS_REFRESH, InputParam, 0, m_pMessage, 255))
                {
                    DebugTrace.Info("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(
                        "Status refresh succeeded.", m_unitGuid, m_connectParams));
                }
                else
                {
                    m_fWaitingForEvent = false;
                    m_syncPort.Post(MessagesTypes.MSG_NO_MSG);
                    DebugTrace.Error("Digipryn", m_unitGuid, DigiprynHelpers.BuildTraceString(
                        "Status refresh failed. PVDLL_Request for status refresh returned false.", m_unitGuid, m_connectParams));
                }
                Marshal.FreeHGlobal(InputParam);
            });

            bool success = false;
            yield return Arbiter.Choice(m_syncPort,
                delegate(EmptyValue e)
                {
                    success = true;
                },
                delegate(MessagesTypes m) { }
            );

            if (success)
            {
                // The nested GetStatus overwrites success, so a failed status read reports false
                // even after a good refresh.
                yield return new SafeIterativeTask(() => GetStatus(delegate (bool returnSuccess) { success = returnSuccess; }));
            }

            getSerialNumberReturnDelegate(success, m_systemStatus.uiSerialNumber);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Gives every camera the same defaults. uiNumCamera is one-based, so index 0 becomes
        /// camera 1, and processFrame subtracts 1 to get the index back. Each camera also starts as
        /// not streaming.
        /// </summary>
        private void FillVideoPictureArray()
        {
            for (uint i = 0; i < CurrentVideoPicture.Length; i++)
            {
                CurrentVideoPicture[i].uiStatus = 1;
                CurrentVideoPicture[i].uiNumCamera = i + 1;
                CurrentVideoPicture[i].uiMode = 0;
                CurrentVideoPicture[i].uiType = 1;
                CurrentVideoPicture[i].uiPictureNumber = 0;
                CurrentVideoPicture[i].uiNumChannel = MaxNumberOfChannels; // no channel assigned
                CurrentVideoPicture[i].uiQuality = 80;
                CurrentVideoPicture[i].uiX_Resolution = 384; // default value
                CurrentVideoPicture[i].uiY_Resolution = 288;
                CurrentVideoPicture[i].uiLen = 0;
                m_streamingChannels[i] = false;
            }
        }
        #endregion

        /// <summary>
        /// Handles a picture pushed through CallbackPicture. The camera index is uiNumCamera - 1,
        /// so camera 3 maps to index 2; a camera number of 0 wraps to 4294967295, which is never a
        /// key, so that frame is dropped. A frame is forwarded only if its picture number differs
        /// from the stored one.
        /// </summary>
        private unsafe void processFrame(ref PVDLL_S_Picture PVDLL_Picture)
        {
            var channelNumber = PVDLL_Picture.uiNumCamera - 1;

            if (!m_streamingChannels.ContainsKey(channelNumber) || m_streamingChannels[channelNumber] == false)
                return;

            uint earlierPictureNumber = StreamingVideoPicture[channelNumber].uiPictureNumber;

            PVDLL_Picture.CopyTo(ref StreamingVideoPicture[channelNumber]);

            if (StreamingVideoPicture[channelNumber].uiPictureNumber != earlierPictureNumber) // new data available
            {
                // The frame bytes are copied into a pooled buffer because forwarding runs later on
                // the dispatcher, after this method has returned.
                var buffer = m_bufferPool.GetBuffer((int) PVDLL_Picture.uiLen, "DigiprynSdkClient");
                Marshal.Copy((IntPtr)PVDLL_Picture.pData, buffer.Data, 0, (int) PVDLL_Picture.uiLen);

                // A ref parameter cannot be captured by a lambda, so the length is copied to a
                // local first.
                var dataSize = PVDLL_Picture.uiLen; // https://stackoverflow.com/questions/17152410/clean-way-to-pass-a-pointer-to-a-lambda
                MsgPumpDispatcher.BeginInvoke(() =>
                {
                    // Pins the pooled array so the pointer stays valid while VideoWrapper reads
                    // it; the buffer goes back to the pool only afterwards.
                    fixed (byte* pData = &buffer.Data[0])
                    {
                        VideoWrapper.OnReceiveData(pData, dataSize, (uint) channelNumber);
                    }
                    buffer.Release();
                });
            }
        }

        /// <summary>
        /// Frames for a server ID not in the map, such as one Disconnect has removed, are dropped;
        /// the method returns true in every case.
        /// </summary>
        private static bool CallbackPicture(uint uiServerID, uint uiMode, DigiprynSdkWrapper.PVDLL_S_Picture PVDLL_Picture)
        {
            DigiprynSdkClient DigiprynSdkClient = null;
            if (s_sdkClientMap.TryGetValue(uiServerID, out DigiprynSdkClient))
            {
                DigiprynSdkClient.processFrame(ref PVDLL_Picture);
            }
            return true;
        }

    }
    #endregion
}
