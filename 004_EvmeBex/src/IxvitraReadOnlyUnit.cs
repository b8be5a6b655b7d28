using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MPEGTSDepacketizer;
using PacketForwarder;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvmeBex
{
    #region UDP Decapsulator
    #region UDP Class Definition
    internal class IxvitraPacket
    {
        public byte[] Buffer { get; set; } 
    }
    #endregion
    #region UDP State
    internal class UdpState
    {
        public IPEndPoint EndPoint { get; set; }
        public UdpClient Client { get; set; } 
        public RefBoolean Pinged { get; set; } 
        public RefBoolean Closed { get; set; } 
        public Port<IxvitraPacket> CcrPort { get; set; } 
    }
    #endregion

    #region RefBool
    internal class RefBoolean
    {
        public volatile bool Value = true; 
    }
    #endregion
    #endregion

    #region Read-Only Unit
    internal class IxvitraReadOnlyUnit : IxvitraUnit
    {
        // Constants
        private const int MAX_NUMBER_VIDEO_PROGRAMS = 8;
        private const int STREAM_INDEX_NOT_FOUND = -1;
        private const int UNICAST_UDP_REMOTE_PORT = 1024;

        #region Member Variables
        private readonly int m_receivePort;
        private readonly MpegTsDepacketizer m_depacketizer;
        private readonly IPAddress m_senderAddress;
        private readonly bool m_fInterceptMulticast;
        private UdpClient m_client; 
        private bool m_isDisposed;
        #endregion

        #region CCR Pieces
        private readonly RefBoolean m_pinged = new RefBoolean(); 
        private readonly RefBoolean m_closed = new RefBoolean(); 
        private readonly Port<IxvitraPacket> m_ccrPort = new Port<IxvitraPacket>();
        #endregion

        #region Constructor
        public IxvitraReadOnlyUnit(ConnectParams connectParams, IUnitDriverCallbacks driver,
             DispatcherQueue dispatcherQueue, bool fInterceptMulticast) : base(connectParams, driver, dispatcherQueue)
        {
            this.m_fInterceptMulticast = fInterceptMulticast;
            m_senderAddress = IPAddress.Parse(connectParams.IPv4);
            m_receivePort = Convert.ToInt32(connectParams.ControlPort);
            m_depacketizer = new MpegTsDepacketizer(MAX_NUMBER_VIDEO_PROGRAMS, false);

            // The first one-shot receiver must be registered before StartStream so that packets
            // posted by the first receive callback have a handler.
            Arbiter.Activate(m_dispatcherQueue,Arbiter.Receive(false, m_ccrPort, Depacketize));
            StartStream(m_receivePort);
        }
        #endregion

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "Dispose(" + disposing + ")");

            // Guards against double disposal. Managed resources are released only on the explicit
            // Dispose path, not from the finalizer.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    StopStream();
                    m_depacketizer.Dispose();
                }
                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        ~IxvitraReadOnlyUnit()
        {
            Dispose(false);
        }
        #endregion

        #region IAbstractUnit Methods
        #region Ping
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "DoSendCommand_Ping");
            // A ping succeeds only if at least one datagram arrived since the previous ping,
            // because the flag is cleared here. RefBoolean starts true, so the first ping after
            // construction succeeds even before any data arrives.
            if (m_pinged != null && m_pinged.Value)
                m_pinged.Value = false;
            else
                responseMsg.SetErrorInfo(StatusCode.StatusNotConnected, "Ping timed out.");
            yield break;
        }

        #endregion

        #region GetStreamUri
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "DoSendCommand_GetStreamUri");
            yield break;
        }
        #endregion

        #region StartStream
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg,
             Command sendCommandParams)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "DoSendCommand_StartStream");

            //extract guid bytes from guidString
            int channel = ExtractStreamNumber(sendCommandParams.EntityGuid);

            //extract transport from command params
            ParamValuePair streamTransport;
            if (!sendCommandParams.Params.TryGetValue(ParameterType.RtspTransportProtocol, out streamTransport))
            {
                // Ignore. Not all streams require a transport.
                yield break;
            }

            // Fail if information was not valid
            if (channel < 0 || channel >= MAX_NUMBER_VIDEO_PROGRAMS)
                yield break;

            // Record that this channel is transporting data.
            ParamValuePair unicastPortParam;
            // Only "unicast_udp" attaches a forwarder. Any other transport leaves the channel
            // untouched.
            if (streamTransport.Value == "unicast_udp")
            {
                if (!sendCommandParams.Params.TryGetValue(ParameterType.UnicastDestinationPort, out unicastPortParam))
                {
                    yield break;
                }

                // Generate local ips
                m_depacketizer.Attach(channel, new Forwarder(m_connectParams.ArchiverIPv4, int.Parse(unicastPortParam.Value)));
            }

        }
        #endregion

        #region StopStream
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "DoSendCommand_StopStream");

            int channel = ExtractStreamNumber(sendCommandParams.EntityGuid);

            // Bail if socket wasn't able to open or intentionally disposed of.
            if (m_client == null)
                yield break;

            // Bail if we attempted to get properties from a channel we weren't set up for.
            if (channel < 0 || channel == STREAM_INDEX_NOT_FOUND || channel >= MAX_NUMBER_VIDEO_PROGRAMS)
                yield break;

            // Detach the forwarder from the channel
            m_depacketizer.Attach(channel, null);

            yield break;
        }
        #endregion

        #region SetConfig
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "DoSetConfig");

            EntityCaps setConfigEntityCaps = m_Caps.Guid.Equals(setConfigParams.EntityGuid)
                ? Caps
                : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

            if (setConfigEntityCaps == null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Entity capabilities are null");
                DebugTrace.Error(EvmeBex.UnitDriverName, m_unitGuid, "DoSetConfig: Entity capabilities are null");
                yield break;
            }

            if (setConfigEntityCaps.Type == EntityType.Unit)
            {
                // Unit-level parameters are processed before the status is reset to OK below, so
                // the command reports success whether or not a parameter matched.
                yield return new SafeIterativeTask(() => SetConfig_Unit(responseMsg, setConfigParams));
            }

            // else there is no need to Set the Configuration of subentities (no parameter required).

            responseMsg.ResetToOkStatus();
        }

        protected virtual IEnumerator<ITask> SetConfig_Unit(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "SetConfig_Unit");

            ParamValuePair param;
            int value = 0;

            // Check the UnitSpecific parameters for dynamic encoders.
            if (setConfigParams.Params.TryGetValue(UnitDriverCommon.ParameterType.UnitSpecific_DynamicEncodersActivated, out param) &&
                param != null && param.TryGetIntValue(ref value) && value >= 0)
            {
                // The service will never set this parameter.  It will always get the value of this parameter on connect
                DebugTrace.Info("Ixvitra cam", UnitGuid,
                "SetConfig_Unit UnitSpecific_DynamicEncodersActivated:" + value);

                yield break;
            }
        }
        #endregion

        #region GetCapabilities 
        public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "DoPostGetCapabilitiesSetup");
            
            // Add the number of video programs supported
            if (Caps != null)
                Caps.Params.UpdateOrAdd(UnitDriverCommon.ParameterType.MaximumActiveEncoders, MAX_NUMBER_VIDEO_PROGRAMS);

            yield return new SafeIterativeTask(() => base.DoPostGetCapabilitiesSetup(responseMsg));
        }

        /// <summary>
        /// Override of abstract unit method
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "GetCapabilities");
            // We know what the following information is.
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.UrlVideo, "Mpeg4,H264");
            m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Encodings, "Mpeg4");
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid);
            yield break;
        }
        #endregion
        #endregion

        #region UDP Receive Callback
        /// <summary>
        /// Runs on an I/O thread for each datagram. It re-arms itself with BeginReceive at the end,
        /// so any exception caught below stops reception for this socket until StartStream runs
        /// again.
        /// </summary>
        public static void ReceiveCallback(IAsyncResult ar)
        {
            // Return if not all parameters checkout out
            if (ar == null || ar.AsyncState == null)
                return;

            try
            {
                // Verify proper state
                UdpState udpState = ar.AsyncState as UdpState;
                if (udpState == null)
                    return;

                // Put socket in more accessible variable.
                UdpClient c = udpState.Client;
                IPEndPoint endPoint = udpState.EndPoint;

                // Bail if getting called after disposal.
                if (c == null || c.Client == null || udpState.Closed.Value)
                    return;

                // Queue up the packet and get ready for a new one
                byte[] buffer = c.EndReceive(ar, ref endPoint);

                // Set to true because we've received data.
                udpState.Pinged.Value = true;

                // Backpressure takes over if the socket gets too far ahead of the depacketizer.
                if(udpState.CcrPort.ItemCount < 50)
                    udpState.CcrPort.Post(new IxvitraPacket {Buffer = buffer});

                // Tell socket to start receiving again
                c.BeginReceive(ReceiveCallback, udpState);
            }
            catch (NullReferenceException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (SocketException)
            {
            }
        }
        #endregion

        #region UDP Receive Method
        /// <summary>
        /// The receiver is registered one-shot (persist false) and re-registered only after
        /// parsing, so packets are parsed one at a time and in posting order.
        /// </summary>
        public void Depacketize(IxvitraPacket packet)
        {
            // Check for intentional disposal in the middle of queued tasks.
            if (m_isDisposed || m_closed.Value)
                return;

            m_depacketizer.ParseNewPacket(packet.Buffer);

            // Tell the CCR to call this method again to loop.
            Arbiter.Activate(m_dispatcherQueue,
                   Arbiter.Receive(false, m_ccrPort, Depacketize));
        }
        #endregion

        #region Util
        /// <summary>
        /// The channel is the first group of the GUID read as hex, minus one. For example,
        /// "00000003-..." gives channel 2, and "00000000-..." gives -1, which equals
        /// STREAM_INDEX_NOT_FOUND. A first group that does not fit in an int throws.
        /// </summary>
        private static int ExtractStreamNumber(Guid guid)
        {
            return int.Parse(guid.ToString().Split('-')[0], NumberStyles.HexNumber) - 1;
        }
        #endregion
        #region Multicast
        private void StartStream(int port)
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "StartStream(port=" + port + ")");
            // A control port of 0 means no socket is opened. m_client stays null, so StopStream
            // and DoSendCommand_StopStream return early.
            if (port == 0)
                return;

            // Initialize UDP client
            UdpClient newUdpClient = new UdpClient();

            // For strictly unicast uses, sometimes it's important to open the socket on port 1024 regardless of what
            // the port the client chooses says.  Sometimes the Ixvitra devices just insist that it is so.
            IPEndPoint endPoint = new IPEndPoint(m_senderAddress, m_fInterceptMulticast ? port : UNICAST_UDP_REMOTE_PORT);
            UdpState state = new UdpState { EndPoint = endPoint, Client = newUdpClient, Pinged = m_pinged, Closed = m_closed, CcrPort = m_ccrPort };
            // Must be cleared before BeginReceive, otherwise the first callback would see Closed
            // and stop the loop.
            m_closed.Value = false;

            newUdpClient.ExclusiveAddressUse = false;

            // Address reuse is set before Bind so other sockets can share the same local port,
            // which matters when several units listen on one multicast port.
            newUdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            newUdpClient.Client.Bind(new IPEndPoint(IPAddress.Any, m_receivePort));

            //Multicast
            if (m_fInterceptMulticast)
                newUdpClient.JoinMulticastGroup(m_senderAddress);

            // Start listening
            newUdpClient.BeginReceive(ReceiveCallback, state);

            m_client = newUdpClient;
        }

        private void StopStream()
        {
            DebugTrace.Info(EvmeBex.UnitDriverName, m_unitGuid, "StopStream");
            if (m_client == null)
                return;

            UdpClient c = m_client;

            if (m_fInterceptMulticast)
            {
                // Third Leave self from the Multicast group - really should be only one left in the list if it was started correctly.
                c.DropMulticastGroup(m_senderAddress);
            }

            // Fourth On dispose, set closed = true to prevent further communication
            m_closed.Value = true;

            c.Close();
            m_client = null;
        }
        #endregion
    }
    #endregion
}
