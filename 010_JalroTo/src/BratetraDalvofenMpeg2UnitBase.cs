/*
 * Receives MPEG-2 transport stream video from a unit's video transmitters over UDP, removes a
 * fixed 32-byte header from each datagram, and feeds the result to one MPEG-TS depacketizer per
 * transmitter, which forwards to the archiver when a stream is started. GetCapabilities must run
 * first: it creates the transmitter entries, runs the derived SetupVideoTranmitters, builds the
 * depacketizers and starts the CCR receiver. DoPostGetCapabilitiesSetup then opens one receive
 * socket per transmitter. Every socket's ReceiveCallback posts to the shared m_ccrPort, and
 * Depacketize consumes those packets one at a time under the shared m_closed flag. Ping and
 * serial-port settings go through the MxIp manager, and replies arrive in OnReceiveMxIpMessage.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using MPEGTSDepacketizer;
using JalroTo.Messages;
using PacketForwarder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using UnitDriverBase;
using UnitDriverCommon;

namespace JalroTo
{
    internal abstract class BratetraDalvofenMpeg2UnitBase : AbstractUnit, IBratetraDalvofenMxIpUnitCallback
    {
        /// <summary>
        /// Used only to send serial data to the unit in DoSendCommand_SerialData. It is closed in
        /// Dispose.
        /// </summary>
        private readonly UdpClient m_NfkUdpClient = new UdpClient();

        /// <summary>
        /// Starts at 9600 baud, 8 data bits and 1 stop bit. SetConfig_Serial and device replies in
        /// OnReceiveMxIpMessage overwrite these values, and each serial message is built from them.
        /// </summary>
        private readonly BratetraSerialConfig m_serialConfig = new BratetraSerialConfig(9600, 8, 1);

        /// <summary>
        /// One instance is handed to every UdpState, and ReceiveCallback sets it to true on each
        /// completed receive.
        /// </summary>
        private readonly RefBoolean m_pinged = new RefBoolean();
        
        /// <summary>
        /// Shared by every stream and by Depacketize. When true, ReceiveCallback stops reading and
        /// re-arming, and Depacketize drops packets.
        /// </summary>
        private readonly RefBoolean m_closed = new RefBoolean();

        /// <summary>
        /// Holds one entry per video encoder instance, indexed by camera id. StartStream reads
        /// VtAddr and VtPort from each entry and stores the open socket back in it.
        /// </summary>
        protected readonly List<VtInfo> m_videoTransmitterInfos = new List<VtInfo>();

        /// <summary>
        /// A single queue for all streams. Packets carry their CameraId so Depacketize can route
        /// them to the right depacketizer.
        /// </summary>
        protected readonly Port<BratetraDALVOFENPacket> m_ccrPort = new Port<BratetraDALVOFENPacket>();

        /// <summary>
        /// UTC time of the last serial send. It is set in the constructor, so a serial command sent
        /// within 200 ms of construction is also delayed.
        /// </summary>
        private DateTime m_oLastPtzCommand;

        /// <summary>
        /// True when the first transmitter's address is multicast. StartStream then joins the group
        /// and StopStream leaves it.
        /// </summary>
        private bool m_fInterceptMulticast;

        /// <summary>
        /// Stays null until GetCapabilities. Its being non-null is also what stops transmitter
        /// setup from running twice.
        /// </summary>
        protected List<MpegTsDepacketizer> m_videoDepacketizers;

        private int m_serialSeqNumber;

        /// <summary>
        /// Number of bytes removed from the front of each received datagram before MPEG-TS parsing.
        /// </summary>
        private const int PACKET_HEADER_SIZE = 32;

        /// <summary>
        /// ReceiveCallback drops a datagram when 50 or more packets are already waiting on the
        /// port.
        /// </summary>
        private const int MAX_PACKET_QUEUE = 50;

        private const int UART_DELAY_MS = 200;

        /// <summary>
        /// A failed ping is reported only after three tolerated misses, and only if no datagram has
        /// arrived for 3 × 60 = 180 seconds.
        /// </summary>
        private const int MAX_PING_RETRY = 3;

        private const int PING_INTERVAL_S = 60;

        /// <summary>
        /// Set by OnReceiveMxIpMessage when the unit's MAC reply matches the stored MAC, or when
        /// the first MAC is stored.
        /// </summary>
        private bool m_pingSuccess;

        private int m_pingRetryCounter;

        protected readonly BratetraDalvofenMxIpManager m_mxIpManager;

        /// <summary>
        /// Local time of the last non-empty datagram. If no datagram ever arrives it stays at
        /// DateTime.MinValue, so the 180-second test in DoSendCommand_Ping always passes.
        /// </summary>
        private DateTime m_LastTimePacketReceived;

        private const ParameterType DEFAULT_TRANSMITTER_INDEX_PARAM = ParameterType.Index;

        /// <summary>
        /// Defaults to 3. GetCapabilities overwrites it with Int32.TryParse, so a present but
        /// non-numeric capability value leaves it at 0.
        /// </summary>
        protected int m_indexTransmitterDestination = 3;

        private bool m_isDisposed;

        #region Constructors

        protected BratetraDalvofenMpeg2UnitBase(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, ref BratetraDalvofenMxIpManager mxIpManager)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_mxIpManager = mxIpManager;
            m_oLastPtzCommand = DateTime.UtcNow;
        }

        #endregion

        #region IDisposable Methods

        /// <summary>
        /// When disposing, this stops all streams by setting m_closed and closing their sockets,
        /// closes the serial sender and disposes the depacketizers. The finalizer path only sets
        /// m_isDisposed. base.Dispose runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(!m_isDisposed)
            {
                if(disposing)
                {
                    StopStreams();
                    m_NfkUdpClient?.Close();
                    if(m_videoDepacketizers != null)
                    {
                        foreach(var mpegTs in m_videoDepacketizers)
                        {
                            mpegTs?.Dispose();
                        }
                    }
                }
                m_isDisposed = true;
            }
            base.Dispose(disposing);
        }

        ~BratetraDalvofenMpeg2UnitBase()
        {
            Dispose(false);
        }
        #endregion

        #region Unit abstract method implementation

        /// <summary>
        /// Called by GetCapabilities after the empty transmitter entries are created and before the
        /// depacketizers exist.
        /// </summary>
        protected abstract IEnumerator<ITask> SetupVideoTranmitters();

        #endregion

        #region Unit virtual method implementation

        /// <summary>
        /// Sends a MAC address get and yields on it, then reads m_pingSuccess. For example, on
        /// failures 1 to 3 the counter rises to 3 and the status is OK. On the fourth failure the
        /// status is UnitConnectionFailure and the counter resets only if nothing has been received
        /// for over 180 seconds; otherwise the status is OK and the counter stays at 3.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            m_pingSuccess = false;
            yield return new SafeIterativeTask(()=> m_mxIpManager.SendMxIpGetMessage(m_connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.MacAddress, (byte)BratetraDalvofenMessageHelper.MsgVar.MacAddress, this));
            if(m_pingSuccess)
            {
                m_pingRetryCounter = 0;
            }
            else
            {
                if(m_pingRetryCounter < MAX_PING_RETRY)
                {
                    m_pingRetryCounter++;
                }
                else if((DateTime.Now - m_LastTimePacketReceived).TotalSeconds > 3 * PING_INTERVAL_S)
                {
                    responseMsg.ResponseParams.StatusCode = StatusCode.UnitConnectionFailure;
                    m_pingRetryCounter = 0;
                    yield break;
                }
            }
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
        }

        /// <summary>
        /// Returns without touching responseMsg.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        /// <summary>
        /// Attaches a forwarder to output slot 0 of the stream's depacketizer only for
        /// "unicast_udp" with a destination port. It sends to the archiver's IPv4 address on that
        /// port, and int.Parse throws on a non-numeric port. Any other protocol leaves the stream
        /// unchanged.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var streamIndex = ExtractStreamNumber(sendCommandParams.EntityGuid);

            if(sendCommandParams.Params.TryGetValue(ParameterType.TransportProtocol, out var paramProtocol))
            {
                if(paramProtocol.Value == "unicast_udp")
                {
                    if(sendCommandParams.Params.TryGetValue(ParameterType.DestinationPort, out var paramPort))
                    {
                        if(m_videoDepacketizers != null && streamIndex < m_videoDepacketizers.Count)
                        {
                            m_videoDepacketizers[streamIndex].Attach(0, new Forwarder(m_connectParams.ArchiverIPv4, int.Parse(paramPort.Value), ConnectionType.Udp));
                        }
                    }
                }
            }
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var streamIndex = ExtractStreamNumber(sendCommandParams.EntityGuid);

            // Pending MxIp requests for this unit are removed before any of the checks below.
            yield return new SafeIterativeTask(()=> m_mxIpManager.RemoveUnitPendingRequest(UnitGuid));

            // Returns without detaching when the transmitter's receive socket is not open.
            if(streamIndex < m_videoTransmitterInfos.Count && m_videoTransmitterInfos[streamIndex].RxUdpClient == null)
            {
                UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "DoSendCommand_StopStream RxUdpClient is null !");
                yield break;
            }

            if(streamIndex < 0)
            {
                UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "DoSendCommand_StopStream steamIndex < 0 !");
                yield break;
            }

            if(m_videoDepacketizers != null && streamIndex < m_videoDepacketizers.Count)
            {
                // Calling Attach with no forwarder on slot 0 detaches the forwarder that
                // DoSendCommand_StartStream added.
                m_videoDepacketizers[streamIndex].Attach(0);
            }
        }

        /// <summary>
        /// Uses the unit's own capabilities when the GUID matches, otherwise the matching
        /// sub-entity's. Unit and serial-port entities go to their handlers, and other types do
        /// nothing. The response is reset to OK after either handler runs.
        /// </summary>
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            var currentEntityCaps = m_Caps.Guid == setConfigParams.EntityGuid ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            if(currentEntityCaps == null)
            {
                UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "DoSetConfig capabilities are null !");
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Entity capabilities are null");
                yield break;
            }
            
            if (currentEntityCaps.Type == EntityType.Unit)
            {
                yield return new SafeIterativeTask(()=> SetConfig_Unit(responseMsg, setConfigParams));
            }

            if (currentEntityCaps.Type == EntityType.SerialPort)
            {
                yield return new SafeIterativeTask(()=> SetConfig_Serial(responseMsg, setConfigParams));
            }
            responseMsg.ResetToOkStatus();
        }

        /// <summary>
        /// No-op by default; derived units override it for unit-level settings.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_Unit(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            yield break;
        }

        /// <summary>
        /// For bit rate, data bits and stop bits, the value is stored locally and then sent as an
        /// MxIp set. Other parameters are ignored, and int.Parse throws on non-numeric values. The
        /// device's reply is checked in OnReceiveMxIpMessage.
        /// </summary>
        protected virtual IEnumerator<ITask> SetConfig_Serial(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            foreach(var param in setConfigParams.Params)
            {
                switch (param.ParamEnum)
                {
                    case ParameterType.BitRate:
                        m_serialConfig.Baudrate = int.Parse(param.Value);
                        yield return new SafeIterativeTask(()=> m_mxIpManager.SendMxIpSetMessage(m_connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.Uart, (byte)BratetraDalvofenMessageHelper.MsgVar.UartBitRate, m_serialConfig.Baudrate, this));
                        break;
                    case ParameterType.SerialPort_DataBits:
                        m_serialConfig.DataBits = int.Parse(param.Value);
                        yield return new SafeIterativeTask(()=> m_mxIpManager.SendMxIpSetMessage(m_connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.Uart, (byte)BratetraDalvofenMessageHelper.MsgVar.UartWordLength, m_serialConfig.DataBits, this));
                        break;
                    case ParameterType.SerialPort_StopBits:
                        m_serialConfig.StopBits = int.Parse(param.Value);
                        yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpSetMessage(m_connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.Uart, (byte)BratetraDalvofenMessageHelper.MsgVar.UartStopBit, m_serialConfig.StopBits, this));
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the transmitter index and URI path from the configured capabilities and sends a
        /// MAC get, whose first reply stores the MAC. Transmitter setup runs once, and the entity
        /// caps are rebuilt on every call.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            var capabilities = m_capsBuilder?.Configuration?.Capabilities;
            var uriPath = string.Empty;
            if(capabilities != null)
            {
                if(capabilities.TryGetValue(DEFAULT_TRANSMITTER_INDEX_PARAM, out var indexTransmitterDestination)) Int32.TryParse(indexTransmitterDestination.Value, out m_indexTransmitterDestination);
                if(capabilities.TryGetValue(ParameterType.Uri, out var uri)) uriPath = uri.Value;
            }

            // Get caps
            yield return new SafeIterativeTask(() => m_mxIpManager.SendMxIpGetMessage(m_connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.MacAddress, (byte)BratetraDalvofenMessageHelper.MsgVar.MacAddress, this));

            //Setup transmitters
            var videoTransmitterConfig = m_capsBuilder?.Configuration?.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
            // Runs only on the first call, because m_videoDepacketizers is assigned inside this
            // block.
            if(videoTransmitterConfig != null && m_videoDepacketizers == null)
            {
                for (var index = 0; index < videoTransmitterConfig.NumberOfInstances; index++)
                {
                    // With two instances, for example, this creates entries 0 and 1, matching the
                    // depacketizer indexes created below.
                    m_videoTransmitterInfos.Add(new VtInfo());
                }

                UnitDriverBase.DebugTrace.Info(UnitType, UnitGuid, "Transmitter index destination: " + m_indexTransmitterDestination);
                yield return new SafeIterativeTask(SetupVideoTranmitters);
                
                // Add codec/protocol info to caps
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.VideoInput_Stream_Codec, "mpeg2");
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Format, "mpeg2");
                
                m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Uri, $"http://{m_connectParams.IPv4}/{uriPath}");

                m_videoDepacketizers = new List<MpegTsDepacketizer>();
                for(var index = 0; index < videoTransmitterConfig.NumberOfInstances; index++)
                {
                    m_videoDepacketizers.Add(new MpegTsDepacketizer(1, false));
                }

                // Passing false makes the receiver one-shot, so Depacketize must re-activate it
                // after each packet.
                Arbiter.Activate(m_dispatcherQueue,
                    Arbiter.Receive(false, m_ccrPort, Depacketize));
            }

            m_Caps = m_capsBuilder?.BuildEntityCaps(m_unitGuid, EntityCapsBuilder.GuidScheme.Default, null);
        }

        /// <summary>
        /// Requires GetCapabilities to have added at least one transmitter entry, because entry 0
        /// is read directly.
        /// </summary>
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            // If IP is a multicast address, joining the group is needed later on
            var destinationIP = m_videoTransmitterInfos[0].VtAddr?.GetAddressBytes()[0];
            // A null VtAddr gives a null byte, and the comparison is then false. A first octet of
            // 239 selects multicast, while 192 does not.
            m_fInterceptMulticast = destinationIP >= 224;

            // Eagerly create MPEG-TS stream instances for all video transmitters
            for (var index = 0; index < m_videoTransmitterInfos.Count; index++)
            {
                StartStream(index);
            }
            yield break;
        }

        /// <summary>
        /// Completion handler for each socket's receive. It reads one datagram, marks the unit as
        /// pinged, records the receive time, queues the packet if there is room and re-arms the
        /// receive. The exceptions caught below end the receive loop for that socket without
        /// re-arming.
        /// </summary>
        public void ReceiveCallback(IAsyncResult ar)
        {
            if(ar == null || ar.AsyncState == null) return;

            try
            {
                var udpState = ar.AsyncState as UdpState;
                if(udpState == null)
                {
                    UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "ReceiveCallback UdpState null");
                    return;
                }

                var client = udpState.Client;
                var endPoint = udpState.EndPoint;

                // The closed flag is checked before EndReceive so a socket that StopStreams is
                // tearing down is not read again or re-armed.
                if(client?.Client == null || udpState.Closed.Value)
                {
                    UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "ReceiveCallback socket closed");
                    return;
                }

                var buffer = client.EndReceive(ar, ref endPoint);
                udpState.Pinged.Value = true;
                // Only non-empty datagrams refresh the time used by the ping failure check.
                if((buffer != null) && (buffer.Length > 0)) m_LastTimePacketReceived = DateTime.Now;
                // Packets over the limit are dropped, but receiving continues.
                if(udpState.CcrPort.ItemCount < MAX_PACKET_QUEUE)
                {
                    udpState.CcrPort.Post(new BratetraDALVOFENPacket { CameraId = udpState.CameraId, Buffer = buffer });
                }
            
                // Re-arming keeps exactly one receive pending per socket.
                client.BeginReceive(ReceiveCallback, udpState);
            }
            catch(NullReferenceException)
            {
            }
            catch(ObjectDisposedException)
            {
            }
            catch(InvalidOperationException)
            {
            }
            catch (SocketException)
            {   
            }
        }

        /// <summary>
        /// Handles one queued packet, then re-activates itself, except after dispose, when the
        /// receiver is left inactive. For example, a 1348-byte datagram yields 1316 bytes, which is
        /// seven 188-byte TS packets. Datagrams shorter than 32 bytes are dropped, and an exactly
        /// 32-byte datagram passes an empty buffer.
        /// </summary>
        public void Depacketize(BratetraDALVOFENPacket packet)
        {
            if(m_isDisposed || m_closed.Value || (m_videoDepacketizers == null))
            {
                if(!m_isDisposed) Arbiter.Activate(m_dispatcherQueue, Arbiter.Receive(false, m_ccrPort, Depacketize));
                return;
            }

            var depackedBufferLength = packet.Buffer.Length - PACKET_HEADER_SIZE;
            if(depackedBufferLength < 0)
            {
                Arbiter.Activate(m_dispatcherQueue, Arbiter.Receive(false, m_ccrPort, Depacketize));
                return;
            }

            var depackedBuffer = new byte[depackedBufferLength];
            Buffer.BlockCopy(packet.Buffer, PACKET_HEADER_SIZE, depackedBuffer, 0, depackedBuffer.Length);
            packet.Buffer = depackedBuffer;
            // CameraId, set in StartStream, is the index into both the depacketizer list and the
            // transmitter list.
            m_videoDepacketizers[packet.CameraId].ParseNewPacket(packet.Buffer);

            Arbiter.Activate(m_dispatcherQueue, Arbiter.Receive(false, m_ccrPort, Depacketize));
        }

        /// <summary>
        /// Sends to port 52010 unless the serial port's internal parameters give another port.
        /// Sends are spaced at least 200 ms apart: if the last send was 50 ms ago, it waits 150 ms
        /// first. The send completes asynchronously and its result is not reported.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var serialDataPortNbr = 52010;

            var serialPortCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if(serialPortCaps != null && serialPortCaps.InternalParams.Contains(ParameterType.SerialDataPortNbr))
            {
                serialPortCaps.InternalParams[ParameterType.SerialDataPortNbr].TryGetIntValue(ref serialDataPortNbr);
            }

            // The sequence number is incremented here and again at the end, even when no message
            // is built. Starting from 0, successive messages carry 1, 3, 5 and so on.
            var msg = BratetraDalvofenMessageHelper.BuildUartSerialDataMsg(m_serialConfig, sendCommandParams.hexData, ++m_serialSeqNumber);
            if (msg != null)
            {
                var delay = DateTime.UtcNow - m_oLastPtzCommand;
                if(delay.TotalMilliseconds < UART_DELAY_MS)
                {
                    yield return CcrHelpers.CcrWait(UART_DELAY_MS - (int)delay.TotalMilliseconds, m_dispatcherQueue);
                }

                m_NfkUdpClient.BeginSend(msg, msg.Length, new IPEndPoint(IPAddress.Parse(m_connectParams.IPv4), serialDataPortNbr), ar => m_NfkUdpClient.EndSend(ar), null);
                m_oLastPtzCommand = DateTime.UtcNow;
            }
            m_serialSeqNumber++;
        }

        #endregion

        #region IBratetraDalvofenMxIpUnit Members
        public Guid GetUnitGuid()
        {
            return UnitGuid;
        }

        /// <summary>
        /// For a MAC reply, a stored MAC is compared to decide the ping result. If none is stored,
        /// a 17-character value is stored and counts as success. Replies that arrive before m_Caps
        /// is built are ignored. For a UART reply that differs from the local setting, a
        /// NotImplemented error is sent back and the device's value is adopted.
        /// </summary>
        public virtual IEnumerator<ITask> OnReceiveMxIpMessage(BratetraDalvofenMxIpResponseMsg msg)
        {
            switch ((BratetraDalvofenMessageHelper.MsgGroup)msg.Group) 
            {
                case BratetraDalvofenMessageHelper.MsgGroup.MacAddress:
                switch((BratetraDalvofenMessageHelper.MsgVar)msg.Var)
                {
                    case BratetraDalvofenMessageHelper.MsgVar.MacAddress:
                    if(m_Caps != null)
                    {
                        if(m_Caps.InternalParams.TryGetValue(ParameterType.NetworkMacAddress, out var mac))
                        {
                            m_pingSuccess = mac.Value.Equals(msg.Data);
                            if(!m_pingSuccess) UnitDriverBase.DebugTrace.Warning(UnitType, GetUnitGuid(), "Mac address does not match ! " + mac.Value + " " + msg.Data);
                        }
                        else if(msg.Data.Length == 17)
                        {
                            m_Caps.InternalParams.UpdateOrAdd(ParameterType.NetworkMacAddress, msg.Data);
                            m_pingSuccess = true;
                        }
                    }
                    break;
                }
                break;
                
                case BratetraDalvofenMessageHelper.MsgGroup.Uart:
                switch((BratetraDalvofenMessageHelper.MsgVar)msg.Var)
                {
                    case BratetraDalvofenMessageHelper.MsgVar.UartBitRate:
                    var baudrate = int.Parse(msg.Data);
                    if(m_serialConfig.Baudrate != baudrate)
                    {
                        var baudrateResponse = new ResponseMsg(UnitGuid, new ResponseParams(StatusCode.NotImplemented, "Unsupported baud rate"));
                        m_driverCallbacks.SendBackError(UnitGuid, baudrateResponse.ResponseParams);
                        m_serialConfig.Baudrate = baudrate;
                    }
                    break;
                    
                    case BratetraDalvofenMessageHelper.MsgVar.UartStopBit:
                    var stopBits = int.Parse(msg.Data);
                    if(m_serialConfig.StopBits != stopBits)
                    {
                        var stopBitsResponse = new ResponseMsg(UnitGuid, new ResponseParams(StatusCode.NotImplemented, "Unsupported stop bits"));
                        m_driverCallbacks.SendBackError(UnitGuid, stopBitsResponse.ResponseParams);
                        m_serialConfig.StopBits = stopBits;
                    }
                    break;
                    
                    case BratetraDalvofenMessageHelper.MsgVar.UartWordLength:
                    var dataBits = int.Parse(msg.Data);
                    if(m_serialConfig.DataBits != dataBits)
                    {
                        var dataBitsResponse = new ResponseMsg(UnitGuid, new ResponseParams(StatusCode.NotImplemented, "Unsupported data bits"));
                        m_driverCallbacks.SendBackError(UnitGuid, dataBitsResponse.ResponseParams);
                        m_serialConfig.DataBits = dataBits;
                    }
                    break;
                }
                break;
            }
            yield break;
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Parses the GUID's first group as hex and subtracts one. "00000002-…" gives 1, and
        /// "00000000-…" gives -1.
        /// </summary>
        private static int ExtractStreamNumber(Guid guid)
        {
            var hex = guid.ToString().Split('-')[0];
            return Int32.Parse(hex, NumberStyles.HexNumber) - 1;
        }

        /// <summary>
        /// Skips entries with port 0 and closes any existing socket for the entry first. It then
        /// binds a new socket on all interfaces at VtPort, joins the multicast group if needed,
        /// arms the first receive and stores the client.
        /// </summary>
        private void StartStream(int cameraId)
        {
            if(m_videoTransmitterInfos[cameraId].VtPort == 0)
            {
                UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "StartStream VtPort == 0");
                return;
            }

            // The entry's CameraId is used as the list index here.
            StopStream(m_videoTransmitterInfos[cameraId].CameraId);

            var client = new UdpClient();
            var endPoint = new IPEndPoint(m_videoTransmitterInfos[cameraId].VtAddr, m_videoTransmitterInfos[cameraId].VtPort);
            var udpState = new UdpState { CameraId = cameraId, EndPoint = endPoint, Client = client, Pinged = m_pinged, Closed = m_closed, CcrPort = m_ccrPort};

            // This flag is shared by every stream and by Depacketize. Clearing it re-enables
            // handling for all of them, and StopStreams sets it for all of them.
            m_closed.Value = false;
            client.ExclusiveAddressUse = false;
            // Address reuse lets this socket bind a port that another socket may already hold,
            // such as the one being replaced.
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(IPAddress.Any, m_videoTransmitterInfos[cameraId].VtPort));

            if(m_fInterceptMulticast)
            {
                client.JoinMulticastGroup(m_videoTransmitterInfos[cameraId].VtAddr);
            }
            client.BeginReceive(ReceiveCallback, udpState);
            m_videoTransmitterInfos[cameraId].RxUdpClient = client;
        }

        /// <summary>
        /// The flag is set before the sockets close, so pending callbacks exit instead of calling
        /// EndReceive or re-arming.
        /// </summary>
        private void StopStreams()
        {
            m_closed.Value = true;
            foreach(var vTInfo in m_videoTransmitterInfos)
            {
                StopStream(vTInfo.CameraId);
            }
        }

        /// <summary>
        /// A missing socket only logs a warning. Otherwise it leaves the multicast group, closes
        /// the socket and clears it from the entry.
        /// </summary>
        private void StopStream(int cameraId)
        {
            var udpClient = m_videoTransmitterInfos[cameraId].RxUdpClient;
            if(udpClient == null)
            {
                UnitDriverBase.DebugTrace.Warning(UnitType, Guid.Empty, "StopStream udpClient is null");
                return;
            }

            if(m_fInterceptMulticast)
            {
                udpClient.DropMulticastGroup(m_videoTransmitterInfos[cameraId].VtAddr);
            }

            // Closing completes the pending receive, and its callback then exits on the closed
            // check or a caught exception.
            udpClient.Close();
            m_videoTransmitterInfos[cameraId].RxUdpClient = null;
        }
        #endregion
    }
}
