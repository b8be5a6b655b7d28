/*
 * Drives one networked video unit through a set of controllers that all share a single CCR
 * dispatcher queue. An equipment controller holds the main connection, a storage controller is
 * created on demand for recorded sequences, there is one PTZ controller per PTZ id, and each video
 * port owns a live video controller. Connect opens the equipment connection and, on success,
 * parses the system info, video port stats and network adapter replies into Configuration, which
 * the per-input methods then read. Most operations are CCR iterators that yield SafeIterativeTask
 * steps and report status through a shared ResponseMsg, checking IsOk after each step before going
 * on. Input ids are one-based and map to Configuration.VideoPorts from index zero.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Ccr.Core;
using GarvoNo.Sdk;
using GarvoNo.Sdk.Configuration;
using GarvoNo.Sdk.Live;
using GarvoNo.Sdk.Playback;
using GarvoNo.Sdk.Ptz;
using UnitDriverBase;
using UnitDriverCommon;

namespace GarvoNo
{
    /// <summary>
    /// Implements IUnit on top of DebugTraceBase. Connect must succeed before the per-input methods
    /// are used, since they rely on UnitAddress and on the video port list that Connect fills in.
    /// </summary>
    public class Unit : DebugTraceBase, IUnit
    {
        //=======================================================================
        // Properties
        //
        public UnitConfiguration Capabilites { get { return Configuration; } }

        /// <summary>
        /// Created empty in the constructor and filled by ParseSystemInfo, ParseVideoPortStats and
        /// ParseNetworkAdapterInfos. VideoPorts and NetworkAdapters stay unset until their count
        /// keys are parsed.
        /// </summary>
        internal UnitConfiguration Configuration { get; private set; }

        /// <summary>
        /// Reflects only the equipment controller; the storage, PTZ and live video controllers have
        /// their own connection states, independent of this one.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return VideoEquipementController.IsConnected;
            }
        }

        /// <summary>
        /// Returns the MacAddress of the first parsed adapter whose ipAddress equals the address
        /// passed to Connect, compared without regard to case. It needs both NetworkAdapters and
        /// UnitAddress from a successful Connect.
        /// </summary>
        public string MacAddress
        {
            get
            {
                Guard.Validate(Configuration.NetworkAdapters != null, @"Invalid network configuration", onDebugErrorFromMember);
                foreach (UnitConfiguration.NetworkAdapter networkAdapter in Configuration.NetworkAdapters)
                {
                    if (networkAdapter.IpAddress.Equals(UnitAddress, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return networkAdapter.MacAddress;
                    }
                }

                // Reached only when no adapter matched; the empty string is returned only if
                // Guard.Validate lets execution continue.
                Guard.Validate(false, @"Invalid network configuration", onDebugErrorFromMember);

                return string.Empty;
            }
        }
        /// <summary>
        /// Set only after a successful Connect and cleared by Disconnect. Every later controller
        /// connection (storage, PTZ, live video) targets this address.
        /// </summary>
        private string UnitAddress { get; set; }

        /// <summary>
        /// Owns the main connection and supplies the raw SystemInfo, VideoPortStats and
        /// NetworkAdapterInfos strings that ParseCapabilities reads.
        /// </summary>
        private VideoEquipementController VideoEquipementController { get; set; }

        /// <summary>
        /// PTZ controllers keyed by PTZ id. PreparePTZPort adds them on first use, and ControlPtz
        /// removes an entry when preparing it fails.
        /// </summary>
        private ThreadSafeDictionary<int, PtzController> m_ptzControllerDict;
        /// <summary>
        /// Built and connected by the first sequence operation, then reused by OpenSequence,
        /// ProtectSequence, QuerySequences and UnprotectSequence.
        /// </summary>
        private StorageController m_storageController;
        /// <summary>
        /// Handed to every controller and video port this class creates, so they all schedule work
        /// on the same queue.
        /// </summary>
        private DispatcherQueue m_dispatcherQueue;

        #region Events

        public event OnConnectDelegate OnConnect;

        private void RaiseConnectEvent()
        {
            // The delegate is copied to a local first so that a handler removed on another thread
            // between the null check and the call cannot lead to invoking null.
            OnConnectDelegate handler = OnConnect;
            if (handler != null)
                handler();
        }

        public event OnDisconnectDelegate OnDisconnect;

        private void RaiseDisconnectEvent(string reason)
        {
            // Same local-copy pattern as RaiseConnectEvent; reason is passed through unchanged to
            // each handler.
            OnDisconnectDelegate handler = OnDisconnect;
            if (handler != null)
                handler(reason);
        }

        #endregion Events


        /// <summary>
        /// Only the equipment controller is built here. Storage and PTZ controllers are made on
        /// demand, and the video ports (with their live controllers) are made when the port stats
        /// are parsed.
        /// </summary>
        public Unit(DispatcherQueue dispatcherQueue)
        {
            m_dispatcherQueue = dispatcherQueue;
            VideoEquipementController = new VideoEquipementController(m_dispatcherQueue);
            // Registered here and unregistered in Dispose, matching the pairing used for every
            // child controller.
            RegisterDebugCallbacks(VideoEquipementController);

            Configuration = new UnitConfiguration();
            m_ptzControllerDict = new ThreadSafeDictionary<int, PtzController>();
        }

        /// <summary>
        /// Releases every child controller once, guarded by m_isDisposed: the storage controller,
        /// the equipment controller, each PTZ controller, and the live video controller of each
        /// non-null video port. Debug callbacks are unregistered before each Dispose call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_storageController != null)
                    {
                        UnregisterDebugCallbacks(m_storageController);
                        m_storageController.Dispose();
                    }

                    if (VideoEquipementController != null)
                    {
                        UnregisterDebugCallbacks(VideoEquipementController);
                        VideoEquipementController.Dispose();
                    }

                    if (m_ptzControllerDict != null)
                    {
                        foreach (PtzController ptzController in m_ptzControllerDict.Values)
                        {
                            UnregisterDebugCallbacks(ptzController);
                            ptzController.Dispose();
                        }

                        // Cleared after disposal so the dictionary keeps no disposed controllers.
                        m_ptzControllerDict.Clear();
                    }

                    if (Configuration != null && Configuration.VideoPorts != null)
                    {
                        foreach (UnitConfiguration.VideoPort videoPort in Configuration.VideoPorts)
                        {
                            if (videoPort != null && videoPort.LiveVideoController != null)
                            {
                                UnregisterDebugCallbacks(videoPort.LiveVideoController);
                                videoPort.LiveVideoController.Dispose();
                            }
                        }
                    }
                }
                // Set even when disposing is false, so any later call does nothing.
                m_isDisposed = true;
            }
        }

        //=======================================================================
        // Methods
        //
        public IEnumerator<ITask> Connect(string ipAddress, ResponseMsg responseMsg)
        {
            FireOnDebugInfo(@"Connecting to unit at {0}...", ipAddress);
            // Opens the equipment connection with skipError false and a last argument of 120, the
            // same value PreparePTZPort passes by default as timeoutInSeconds. The outcome is read
            // from responseMsg after the yield.
            yield return new SafeIterativeTask(() => VideoEquipementController.Connect(ipAddress, responseMsg, false, 120));

            if (responseMsg.IsOk())
            {
                // Stored only when the connection succeeded; the storage, PTZ and live video
                // controllers connect to this address later.
                UnitAddress = ipAddress;
                try
                {
                    FireOnDebugInfo(@"Getting capabilities...");
                    // Any exception from parsing, or from an OnConnect handler, becomes
                    // StatusCode.UnknownError on responseMsg. A parse failure skips
                    // RaiseConnectEvent but leaves the equipment connection open.
                    ParseCapabilities();

                    FireOnDebugInfo(@"Raising connection event...");
                    RaiseConnectEvent();
                }
                catch (Exception e)
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                }
            }
            // Logs IsConnected rather than responseMsg, so after a parse failure it can still
            // report connected; ModelName is whatever ParseSystemInfo managed to set.
            FireOnDebugInfo(@"Unit {0} at {1} is {2}", Configuration.ModelName, ipAddress, IsConnected ? @"connected" : @"not connected");
        }

        public IEnumerator<ITask> ControlPtz(int inputId, CommandType command, UnitDriverCommon.ParamValuePairContainer ptzParams, ResponseMsg responseMsg)
        {
            Guard.Validate(IsConnected, @"Not connected to unit", onDebugErrorFromMember);
            Guard.Validate(Configuration.VideoPorts != null, @"Invalid configuration", onDebugErrorFromMember);

            // Reuses, reconnects or creates the PTZ controller for inputId with PreparePTZPort's
            // defaults (skipError false, timeout 120).
            yield return new SafeIterativeTask(() => PreparePTZPort(inputId, responseMsg));
            if (responseMsg.IsOk())
            {
                // On success, the same dictionary entry that PreparePTZPort created or reused
                // receives the command.
                yield return new SafeIterativeTask(() => m_ptzControllerDict[inputId].ControlPtz(command, ptzParams, responseMsg));
            }
            else
            {
                // PreparePTZPort stores a new controller before connecting it, so the entry exists
                // here. It is disconnected, unhooked and removed so that the next call builds a
                // fresh controller.
                m_ptzControllerDict[inputId].Disconnect();
                UnregisterDebugCallbacks(m_ptzControllerDict[inputId]);
                m_ptzControllerDict.Remove(inputId);
            }
        }

        public void Disconnect()
        {
            FireOnDebugInfo(@"Disconnecting from video equipement at {0}", UnitAddress);

            // Only the equipment controller and the PTZ controllers are disconnected here. PTZ
            // entries stay in the dictionary, so PreparePTZPort reconnects them on next use; the
            // storage and live video controllers are not touched.
            VideoEquipementController.Disconnect();
            foreach (PtzController ptzController in m_ptzControllerDict.Values)
            {
                ptzController.Disconnect();
            }

            FireOnDebugInfo(@"Video equipement at {0} is {1}", UnitAddress, !IsConnected ? @"disconnected" : @"still connected");
            // A requested disconnect sends an empty reason, while Ping sends a text reason when
            // the unit is unreachable.
            RaiseDisconnectEvent(string.Empty);
            UnitAddress = string.Empty;
        }

        public IEnumerator<ITask> OpenSequence(int inputId, DateTime startDate, IPlayback playback, ResponseMsg responseMsg)
        {
            Guard.Validate(IsConnected, @"Not connected to unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            // inputId is one-based: input 1 reads VideoPorts[0].
            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];

            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            // Setup the storage controller, if it doesn't exist
            if (m_storageController == null)
            {
                m_storageController = new StorageController(m_dispatcherQueue);
                RegisterDebugCallbacks(m_storageController);
                // Connect runs only when the controller was just created. Later calls find it
                // built and go straight to the query with responseMsg as passed in.
                yield return new SafeIterativeTask(() => m_storageController.Connect(UnitAddress, responseMsg, false, 120));
            }

            if (responseMsg.IsOk())
            {
                List<Sequence> allSequences = new List<Sequence>();
                // Asks for every sequence from startDate up to DateTime.MaxValue, so the range has
                // no end bound.
                yield return new SafeIterativeTask(() => m_storageController.GetSequences(videoPort.Name, startDate, DateTime.MaxValue, allSequences, responseMsg));

                if (responseMsg.IsOk())
                {
                    Guard.Validate(allSequences.Count > 0, @"No sequences available at for the specified time", onDebugErrorFromMember);

                    // Only the first returned sequence is used, and only for its Fps, which Init
                    // receives together with the port name and the unit address.
                    ISequence sequence = allSequences[0];

                    yield return new SafeIterativeTask(() => playback.Init(videoPort.Name, sequence.Fps, UnitAddress, responseMsg));
                }
            }
        }

        public void Ping()
        {
            FireOnDebugInfo(@"Pinging video equipement at {0}", UnitAddress);
            Guard.Validate(IsConnected, @"Not connected to the unit", onDebugErrorFromMember);

            // When the equipment controller reports no connection, listeners receive OnDisconnect
            // with a reason before the exception is thrown, so a caller that catches it has
            // already seen the event.
            if (!VideoEquipementController.IsConnected)
            {
                RaiseDisconnectEvent(@"Ping operation failed");
                FireOnDebugWarning(@"Video equipement at {0} is unreachable", UnitAddress);
                throw new Exception(@"Unit unreachable");
            }
            FireOnDebugInfo(@"Video equipement at {0} is reachable", UnitAddress);
        }

        /// <summary>
        /// Receives the header read from the port's live video controller; GetBitmapHeader invokes
        /// it only when both steps report OK.
        /// </summary>
        public delegate void ResponseCallback(BITMAPINFOHEADER bitMapInfoHeader);
        public IEnumerator<ITask> GetBitmapHeader(int inputId, ResponseCallback responseCallback, ResponseMsg responseMsg)
        {
            FireOnDebugInfo(@"Setting up stream on video input #{0}", inputId);
            Guard.Validate(IsConnected, @"Not connected to the unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];
            FireOnDebugInfo(@"Selected video input={0}", videoPort.Name);
            
            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            FireOnDebugInfo(@"Connecting video controller to unit {0}", UnitAddress);
            // Connects the port's own live video controller only to read the stream header.
            yield return new SafeIterativeTask(() => videoPort.LiveVideoController.Connect(UnitAddress, responseMsg, false, 120));

            if (responseMsg.IsOk())
            {
                FireOnDebugInfo(@"Setting up stream on video controller");

                BITMAPINFOHEADER bmpHeader = new BITMAPINFOHEADER();
                // The lambda copies the header into the captured bmpHeader, which is read only
                // after the yield completes.
                yield return new SafeIterativeTask(() => videoPort.LiveVideoController.GetBitmapHeader(
                    bmih =>
                    {
                        bmpHeader = bmih;
                    }, responseMsg));

                if (responseMsg.IsOk())
                {
                    FireOnDebugInfo(@"Stream setup on video input #{0}", inputId);

                    // The live controller is disconnected before the callback runs, so a
                    // successful header read does not leave it connected. On failure the
                    // controller is left in whatever state it reached.
                    videoPort.LiveVideoController.Disconnect();

                    responseCallback(bmpHeader);
                }
            }
        }

        public void PingVideoInput(int inputId)
        {
            Guard.Validate(IsConnected, @"Not connected to the unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];
            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            // Both the controller connection and its video state must hold; either failing uses
            // the same message, so the text alone does not tell which one failed.
            Guard.Validate(videoPort.LiveVideoController.IsConnected, @"Video input not running", onDebugErrorFromMember);
            Guard.Validate(videoPort.LiveVideoController.IsVideoConnected, @"Video input not running", onDebugErrorFromMember);
        }

        public IEnumerator<ITask> CheckPTZPort(int ptzId, ResponseMsg responseMsg)
        {
            // Compares ptzId with the number of video ports, so PTZ ids share the video port
            // numbering range.
            Guard.Validate(ptzId <= Configuration.VideoPorts.Length, @"Invalid ptz port", onDebugErrorFromMember);

            // Probes with skipError true and a one-second timeout instead of the default 120. The
            // controller stays in the dictionary whatever the result.
            yield return new SafeIterativeTask(() => PreparePTZPort(ptzId, responseMsg, true, 1));
        }

        public IEnumerator<ITask> ProtectSequence(int inputId, DateTime sequenceProtectionStart, DateTime sequenceProtectionEnd, ResponseMsg responseMsg)
        {
            Guard.Validate(IsConnected, @"Not connected to unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];

            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            // Setup the storage controller, if it doesn't exist
            if (m_storageController == null)
            {
                m_storageController = new StorageController(m_dispatcherQueue);
                RegisterDebugCallbacks(m_storageController);
                // Connected only on first creation, as in OpenSequence.
                yield return new SafeIterativeTask(() => m_storageController.Connect(UnitAddress, responseMsg, false, 120));
            }

            if (responseMsg.IsOk())
            {
                List<Sequence> allSequences = new List<Sequence>();

                // Fetches all sequences in the requested range to learn which frame rates are
                // present.
                yield return new SafeIterativeTask(() => m_storageController.GetSequences(videoPort.Name, sequenceProtectionStart, sequenceProtectionEnd, allSequences, responseMsg));

                if (responseMsg.IsOk())
                {
                    // Collects distinct frame rates in first-seen order; for example, sequences at
                    // 30, 15 and 30 fps give [30, 15], so each rate gets exactly one protect call.
                    List<int> availableFPS = new List<int>();
                    foreach (ISequence sequence in allSequences)
                    {
                        if (!availableFPS.Contains(sequence.Fps))
                        {
                            availableFPS.Add(sequence.Fps);
                        }
                    }

                    foreach (int fps in availableFPS)
                    {
                        string result = null;

                        // Each call covers the whole requested range at one frame rate. The
                        // callback stores its string in result, which is checked after the yield.
                        yield return new SafeIterativeTask(() => m_storageController.ProtectSequence(videoPort.Name, fps, sequenceProtectionStart, sequenceProtectionEnd, s =>
                        {
                            result = s;
                        }, responseMsg));

                        // Response must contain new sequence
                        Sdk.Response.Validate(result, @"Could not protect sequence for the specified time range.");
                    }
                }
            }
        }

        public IEnumerator<ITask> QuerySequences(int inputId, DateTime startDate, DateTime endData, List<ISequence> sequences, ResponseMsg responseMsg)
        {
            Guard.Validate(IsConnected, @"Not connected to unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];

            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            // Setup the storage controller, if it doesn't exist
            if (m_storageController == null)
            {
                m_storageController = new StorageController(m_dispatcherQueue);
                RegisterDebugCallbacks(m_storageController);
                // Connected only on first creation, as in OpenSequence.
                yield return new SafeIterativeTask(() => m_storageController.Connect(UnitAddress, responseMsg, false, 120));
            }

            if (responseMsg.IsOk())
            {
                List<Sequence> allSequences = new List<Sequence>();

                // Note the parameter is named endData; it is passed as the end of the requested
                // range.
                yield return new SafeIterativeTask(() => m_storageController.GetSequences(videoPort.Name, startDate, endData, allSequences, responseMsg));

                if (responseMsg.IsOk())
                {
                    List<int> availableFPS = new List<int>();
                    foreach (ISequence sequence in allSequences)
                    {
                        if (!availableFPS.Contains(sequence.Fps))
                        {
                            availableFPS.Add(sequence.Fps);
                        }
                    }

                    // Protected sequences are gathered per frame rate so they can be merged with
                    // the full list below.
                    List<Sequence> protectedSequences = new List<Sequence>();

                    foreach (int fps in availableFPS)
                    {
                        List<Sequence> sequencesAtSpecifiedFrameRate = new List<Sequence>();
                        yield return new SafeIterativeTask(() => m_storageController.GetProtectedSequences(videoPort.Name, fps, sequencesAtSpecifiedFrameRate, responseMsg));

                        if (!responseMsg.IsOk())
                        {
                            // Stops at the first frame rate that fails; responseMsg then carries
                            // that failure and the merge below is skipped.
                            break;
                        }

                        protectedSequences.AddRange(sequencesAtSpecifiedFrameRate);
                    }

                    if (responseMsg.IsOk())
                    {
                        // Results are appended to the caller's list rather than replacing it;
                        // combining protected and unprotected entries is left to
                        // SequenceMerger.Merge.
                        sequences.AddRange(Sdk.Playback.SequenceMerger.Merge(protectedSequences, allSequences));

                        // Numbers entries from 1 and prints times in the "u" universal sortable
                        // format. It walks the whole caller list, including anything that was
                        // already in it.
                        int num = 1;
                        foreach (Sequence sequence in sequences)
                        {
                            FireOnDebugInfo(@"{0} Sequence from {1} to {2} (Protected {3})", num, sequence.Start.ToString(@"u"), sequence.End.ToString(@"u"), sequence.IsProtected);
                            num++;
                        }
                    }
                }
            }
        }

        public IEnumerator<ITask> StartVideoInput(int inputId, string destinationIp, int destinationPort, ResponseMsg responseMsg)
        {
            FireOnDebugInfo(@"Setting up stream on video input #{0} to destination {1}:{2}", inputId, destinationIp, destinationPort);
            Guard.Validate(IsConnected, @"Not connected to the unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];
            FireOnDebugInfo(@"Selected video input={0}", videoPort.Name);
            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            IPAddress destination;
            // The destination is parsed up front so that StartDevice receives an IPAddress, not a
            // string.
            Guard.Validate(IPAddress.TryParse(destinationIp, out destination), @"Invalid destination IP", onDebugErrorFromMember);

            FireOnDebugInfo(@"Connecting video controller to unit {0}", UnitAddress);
            yield return new SafeIterativeTask(() => videoPort.LiveVideoController.Connect(UnitAddress, responseMsg, false, 120));

            if (responseMsg.IsOk())
            {
                FireOnDebugInfo(@"Setting up stream on video controller to {0}:{1}", destination, destinationPort);
                // Runs only after the live controller has connected to the unit; StartDevice
                // receives the parsed destination and the port number.
                yield return new SafeIterativeTask(() => videoPort.LiveVideoController.StartDevice(destination, destinationPort, responseMsg));

                if (responseMsg.IsOk())
                {
                    FireOnDebugInfo(@"Stream setup on video input #{0}", inputId);
                }
            }
        }

        public void StopVideoInput(int inputId)
        {
            FireOnDebugInfo(@"Stopping stream on video input #{0}", inputId);
            Guard.Validate(IsConnected, @"Not connected to the unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            // Unlike the start path, Enabled and IsInput are not checked here; the port's live
            // controller is simply disconnected.
            Configuration.VideoPorts[inputId-1].LiveVideoController.Disconnect();
            
            FireOnDebugInfo(@"Stream stopped on video input #{0}", inputId);
        }

        public IEnumerator<ITask> UnprotectSequence(int inputId, DateTime sequenceProtectionStart, DateTime sequenceProtectionEnd, ResponseMsg responseMsg)
        {
            Guard.Validate(IsConnected, @"Not connected to unit", onDebugErrorFromMember);
            Guard.Validate(inputId <= Configuration.VideoPorts.Length, @"Invalid video input", onDebugErrorFromMember);

            UnitConfiguration.VideoPort videoPort = Configuration.VideoPorts[inputId - 1];

            Guard.Validate(videoPort.Enabled, @"Selected input is disabled", onDebugErrorFromMember);
            Guard.Validate(videoPort.IsInput, @"Selected input is not and input", onDebugErrorFromMember);

            // Setup the storage controller, if it doesn't exist
            if (m_storageController == null)
            {
                m_storageController = new StorageController(m_dispatcherQueue);
                RegisterDebugCallbacks(m_storageController);
                // Connected only on first creation, as in OpenSequence.
                yield return new SafeIterativeTask(() => m_storageController.Connect(UnitAddress, responseMsg, false, 120));
            }

            List<Sequence> allSequences = new List<Sequence>();

            yield return new SafeIterativeTask(() => m_storageController.GetSequences(videoPort.Name, sequenceProtectionStart, sequenceProtectionEnd, allSequences, responseMsg));

            if (responseMsg.IsOk())
            {
                // Same distinct frame rate collection as ProtectSequence, e.g. 25, 25, 12 gives
                // [25, 12].
                List<int> availableFPS = new List<int>();
                foreach (ISequence sequence in allSequences)
                {
                    if (!availableFPS.Contains(sequence.Fps))
                    {
                        availableFPS.Add(sequence.Fps);
                    }
                }

                foreach (int fps in availableFPS)
                {
                    string result = null;

                    // The argument order differs from ProtectSequence: the frame rate comes after
                    // the two dates here.
                    yield return new SafeIterativeTask(() => m_storageController.UnprotectSequence(videoPort.Name, sequenceProtectionStart, sequenceProtectionEnd, fps, s =>
                    {
                        result = s;
                    }, responseMsg));

                    // The callback string is validated only when the call reported OK.
                    if (responseMsg.IsOk())
                    {
                        // Response must contain new sequence
                        Sdk.Response.Validate(result, @"Could not unprotect sequence for the specified time range.");
                    }
                }
            }

        }

        /// <summary>
        /// Reuses a connected controller, reconnects a known one that dropped, or creates,
        /// registers and connects a new one. A new entry is stored before connecting, which
        /// ControlPtz relies on to clean up after a failure.
        /// </summary>
        private IEnumerator<ITask> PreparePTZPort(int ptzId, ResponseMsg responseMsg, bool skipError = false, double timeoutInSeconds = 120)
        {
            // See if we have a connection to this port
            bool attemptConnection = m_ptzControllerDict.ContainsKey(ptzId);

            // Check if connection still in place
            if (!attemptConnection || !m_ptzControllerDict[ptzId].IsConnected)
            {
                if (!attemptConnection)
                {
                    // The second constructor argument is 8000 plus the id, e.g. 8003 for ptzId 3.
                    m_ptzControllerDict[ptzId] = new PtzController(@"PTZ", 8000 + ptzId, m_dispatcherQueue);
                    RegisterDebugCallbacks(m_ptzControllerDict[ptzId]);
                }

                yield return new SafeIterativeTask(() => m_ptzControllerDict[ptzId].Connect(UnitAddress, responseMsg, skipError, timeoutInSeconds));
            }
        }

        /// <summary>
        /// Splits a key such as "ipAddress[2]" into keyValue "ipAddress" and index 2. A key with no
        /// '[', or whose first ']' does not come after the '[', gives false with index -1. A
        /// non-numeric index such as "name[x]" still returns true, with TryParse leaving index at
        /// 0.
        /// </summary>
        private static bool ExtractIndexedSetting(string key, out string keyValue, out int index)
        {
            int openPos = key.IndexOf('[');
            if (openPos == -1)
            {
                keyValue = string.Empty;
                index = -1;
                return false;
            }
            int closePos = key.IndexOf(']');
            if (closePos <= openPos)
            {
                keyValue = string.Empty;
                index = -1;
                return false;
            }
            Int32.TryParse(key.Substring(openPos + 1, closePos - openPos - 1), out index);
            keyValue = key.Substring(0, openPos);
            return true;
        }

        private static bool IsResultValid( string resultString, out string[] settings)
        {
            // Sdk.Response decides validity first; settings is null whenever it does not report
            // OK.
            Sdk.Response response = new Sdk.Response(resultString);
            if (!response.IsOk)
            {
                settings = null;
                return false;
            }

            // Everything after the first space is treated as a list separated by ", "; e.g. a tail
            // of a=1, b="x" yields the two entries a=1 and b="x".
            string value = resultString.Substring(resultString.IndexOf(' ')).Trim();
            settings = value.Split(new string[] { @", " }, StringSplitOptions.RemoveEmptyEntries);
            return true;
        }

        //=======================================================================
        // Auxiliary methods
        //
        private void ParseCapabilities()
        {
            // Order is system info, then video port stats, then network adapters. An exception
            // from any parser stops the rest and is caught in Connect.
            ParseSystemInfo(VideoEquipementController.SystemInfo);
            ParseVideoPortStats(VideoEquipementController.VideoPortStats);
            ParseNetworkAdapterInfos(VideoEquipementController.NetworkAdapterInfos);
        }

        /// <summary>
        /// Makes two passes over the settings. The first finds networkAdapterCount and builds that
        /// many empty adapters; the second fills them from indexed keys, so the count may appear
        /// anywhere in the list.
        /// </summary>
        internal void ParseNetworkAdapterInfos(string networkAdapterInfos)
        {
            string[] settings;
            if (!IsResultValid(networkAdapterInfos, out settings))
            {
                throw new Exception(@"Network adapter info returned are invalid");
            }

            foreach (string setting in settings)
            {
                string[] pair = setting.Split(new char[] { '=' });
                // A setting without exactly one '=' ends the whole parse, not just that entry, in
                // both passes.
                if (pair.Length != 2)
                {
                    return;
                }

                if (pair[0].Equals(@"networkAdapterCount", StringComparison.InvariantCultureIgnoreCase))
                {
                    int portCount = pair[1].IntValue();
                    // The count may not be negative or exceed the number of settings; e.g.
                    // networkAdapterCount=3 in a reply of 2 settings is rejected.
                    if (portCount < 0 || portCount > settings.Length)
                    {
                        throw new Exception(@"Network adapter info returned are invalid");
                    }
                    Configuration.NetworkAdapters = new UnitConfiguration.NetworkAdapter[portCount];
                    for (int j = 0; j < portCount; j++)
                    {
                        Configuration.NetworkAdapters[j] = new UnitConfiguration.NetworkAdapter();
                    }
                    break;
                }
            }

            foreach (string setting in settings)
            {
                string[] pair = setting.Split(new char[] { '=' });
                if (pair.Length != 2)
                {
                    return;
                }

                string key = pair[0];
                string value = pair[1];

                string keyValue;
                int index;

                if (ExtractIndexedSetting(key, out keyValue, out index))
                {
                    // Adapter indexes are zero-based: ipAddress[0] fills NetworkAdapters[0]. An
                    // out-of-range index, or no count seen, skips the entry.
                    if (Configuration.NetworkAdapters == null || index < 0 || index >= Configuration.NetworkAdapters.Length)
                    {
                        continue;
                    }

                    UnitConfiguration.NetworkAdapter networkAdapter = Configuration.NetworkAdapters[index];

                    // Unknown keys are ignored, and surrounding double quotes are stripped from
                    // every stored value.
                    switch (keyValue)
                    {
                        case @"ipAddress":
                            networkAdapter.IpAddress = value.Trim('"');
                            break;
                        case @"gateway":
                            networkAdapter.DefaultGateway = value.Trim('"');
                            break;
                        case @"subnetMask":
                            networkAdapter.SubnetMask = value.Trim('"');
                            break;
                        case @"name":
                            networkAdapter.Name = value.Trim('"');
                            break;
                        case @"macAddress":
                            networkAdapter.MacAddress = value.Trim('"');
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads only unindexed keys; malformed pairs and indexed keys are skipped. Quotes are
        /// trimmed, so szModelName="ABC" sets ModelName to ABC.
        /// </summary>
        internal void ParseSystemInfo(string systemInfo)
        {
            string[] settings;
            if (!IsResultValid(systemInfo, out settings))
            {
                throw new Exception(@"System info returned are invalid");
            }

            foreach (string setting in settings)
            {
                string[] pair = setting.Split(new char[] { '=' });

                if (pair.Length != 2)
                {
                    continue;
                }

                string key = pair[0];
                string value = pair[1];

                string keyValue;
                int index;

                if (!ExtractIndexedSetting(key, out keyValue, out index))
                {
                    switch (key)
                    {
                        case @"szModelName":
                            Configuration.ModelName = value.Trim('"');
                            break;
                        case @"szSerialNumber":
                            Configuration.SerialNumber = value.Trim('"');
                            break;
                        case @"szSoftwareRevision":
                            Configuration.SoftwareVersion = value.Trim('"');
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Works in a single pass. nVideoPortCount replaces VideoPorts with new ports numbered
        /// InputId 1 to count, each built with the shared dispatcher queue. Indexed entries seen
        /// while VideoPorts is null are skipped, and values set on an earlier array are lost when a
        /// count entry replaces it.
        /// </summary>
        internal void ParseVideoPortStats(string videoPortStats)
        {
            string[] settings;
            if (!IsResultValid(videoPortStats, out settings))
            {
                throw new Exception(@"Video Port stats returned are invalid");
            }

            foreach (string setting in settings)
            {
                string[] pair = setting.Split(new char[] { '=' });
                if (pair.Length != 2)
                {
                    continue;
                }

                string key = pair[0];
                string value = pair[1];

                if (key.Equals(@"nVideoPortCount", StringComparison.InvariantCultureIgnoreCase))
                {
                    int portCount = value.IntValue();
                    // Same bound as for adapters: the count may be neither negative nor larger
                    // than the number of settings.
                    if (portCount < 0 || portCount > settings.Length)
                    {
                        throw new Exception(@"Video Port stats returned are invalid");
                    }
                    Configuration.VideoPorts = new UnitConfiguration.VideoPort[portCount];
                    for (int j = 0; j < portCount; j++)
                    {
                        UnitConfiguration.VideoPort videoPort = new UnitConfiguration.VideoPort(m_dispatcherQueue);
                        videoPort.InputId = j + 1;
                        Configuration.VideoPorts[j] = videoPort;
                    }
                }
                else
                {
                    string keyValue;
                    int index;
                    if (ExtractIndexedSetting(key, out keyValue, out index))
                    {
                        // Port indexes are one-based here, unlike adapters: vpLabel[1] sets
                        // VideoPorts[0].Name.
                        if (Configuration.VideoPorts == null || index < 1 || index > Configuration.VideoPorts.Length)
                        {
                            continue;
                        }

                        UnitConfiguration.VideoPort currentVideoPort = Configuration.VideoPorts[index - 1];
                        if (currentVideoPort != null)
                        {
                            switch (keyValue)
                            {
                                case @"vpActiveInput":
                                    currentVideoPort.ActiveInput = value.BoolValue();
                                    break;
                                case @"vpDirection":
                                    // "DISABLED" gives Enabled false with both direction flags
                                    // false, and "INPUT" gives Enabled and IsInput. Any value
                                    // matching none of the three leaves Enabled true with both
                                    // IsInput and IsOutput false.
                                    string direction = value.Trim('"');
                                    currentVideoPort.Enabled = !direction.Equals(@"DISABLED", StringComparison.InvariantCultureIgnoreCase);
                                    currentVideoPort.IsInput = direction.Equals(@"INPUT", StringComparison.InvariantCultureIgnoreCase);
                                    currentVideoPort.IsOutput = direction.Equals(@"OUTPUT", StringComparison.InvariantCultureIgnoreCase);
                                    break;
                                case @"vpBandwidth":
                                    currentVideoPort.Bandwidth = value.IntValue();
                                    break;
                                case @"vpImageSize":
                                    currentVideoPort.ImageSize = value.Trim('"');
                                    break;
                                case @"vpLabel":
                                    currentVideoPort.Name = value.Trim('"');
                                    break;
                                case @"vpPortNumber":
                                    currentVideoPort.PortNumber = value.IntValue();
                                    break;
                                case @"vpSlotNumber":
                                    currentVideoPort.SlotNumber = value.IntValue();
                                    break;
                                case @"vpStatus":
                                    currentVideoPort.Status = value.IntValue();
                                    break;
                                case @"vpTcpPort":
                                    currentVideoPort.TcpPort = value.IntValue();
                                    // Debug callbacks for a port's live controller are registered
                                    // only here, so a port without vpTcpPort stays unregistered.
                                    // Dispose still unregisters every non-null live controller.
                                    RegisterDebugCallbacks(currentVideoPort.LiveVideoController);
                                    break;
                                case @"vpVideoFormat":
                                    currentVideoPort.Format = value.Trim('"');
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
