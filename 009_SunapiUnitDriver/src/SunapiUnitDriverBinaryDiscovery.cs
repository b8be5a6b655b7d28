/*
 * Finds units by sending one fixed-layout binary scan request over UDP to the configured address
 * and listening on a fixed local port for replies. Each received datagram is marshalled into the
 * response struct, and scan responses become UnitDiscovered events raised through DeviceFound. A
 * timer that restarts on every reply ends the discovery after a quiet period: it calls
 * StopDiscovery and raises DiscoveryCompleted, and it also fires when starting fails. The
 * constructor loads the scan address from the configuration XML beside the assembly;
 * StartDiscovery ignores a second call while listening.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Timers;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;

namespace SunapiUnitDriver
{
    internal class SunapiUnitDriverBinaryDiscovery
    {
        public delegate void OnDeviceFoundEvent(OnDiscoveryEvent e);
        public delegate void OnDiscoveryCompletedEvent();

        /// <summary>
        /// Mode byte carried in both datagrams: GetRequest sends ScanRequest, and GetDiscoveryEvent
        /// accepts only ScanResponse.
        /// </summary>
        public enum SamsungDiscoveryIpScannerMode : byte
        {
            ScanRequest = 1, // IPScanner Request mode
            ApplyRequest = 2, // IPScanner Apply mode
            PortMappingRequest = 4, // Port mapping request mode
            ScanResponse = 11,
            ApplyResponse = 22,
            PasswordResponseError = 33,
            PortMappingResponse = 44,
            PortMappingResponseError = 55,
            RouterConnectionResponseError = 66,
            ApplyResponseError = 77,
        }

        /// <summary>
        /// struct datagram
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SunapiDiscoveryRequest
        {
            /// <summary>
            /// Sequential layout with Pack = 1 adds no padding, so the trailing comments give each
            /// field's size and running offset, 262 bytes in total. ByValTStr fields are fixed-size
            /// inline string buffers, and the unnamed reserved bytes hold later fields at their
            /// offsets.
            /// </summary>
            public SamsungDiscoveryIpScannerMode Mode;                                  // +1 : 01
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public String PacketId;                                            // +18 : 19
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public String MacAddr;                                             // +18 : 37
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String IpAddr;                                              // +16 : 53
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String SubnetMask;                                          // +16 : 69
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String Gateway;                                             // +16 : 85
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public String Password;                                            // +20 : 105
            byte reserved1;                                                            // +1  : 106
            public UInt16 Port;                                                             // +2  : 108
            public byte Status;                                                             // +1  : 109
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public String DeviceName;                                          // +10 : 119
            byte reserved2;                                                            // +1  : 120
            public UInt16 HttpPort;                                                         // +2  : 122
            public UInt16 DevicePort;                                                       // +2  : 124
            public UInt16 TcpPort;                                                          // +2  : 126
            public UInt16 UdpPort;                                                          // +2  : 128
            public UInt16 UploadPort;                                                       // +2  : 130
            public UInt16 MulticastPort;                                                    // +2  : 132
            public byte NetworkMode;                                                        // +1  : 133
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String DdnsUrl;                                             // +128: 261
            byte reserved3;                                                            // +1  : 262
        }

        /// <summary>
        /// struct datagram
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SunapiDiscoveryResponse
        {
            /// <summary>
            /// The response starts with a 4-byte Version, repeats the request's fields and adds
            /// IpSetting and RemoteName, 334 bytes in total; Receive overlays each datagram onto
            /// this layout.
            /// </summary>
            public UInt32 Version;                                                          // +4  : 04
            public SamsungDiscoveryIpScannerMode Mode;                                  // +1  : 05       
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public String PacketId;                                            // +18 : 23       
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 18)]
            public String MacAddr;                                             // +18 : 41      
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String IpAddr;                                              // +16 : 57      
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String SubnetMask;                                          // +16 : 73      
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String Gateway;                                             // +16 : 89      
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public String Password;                                            // +20 : 109     
            byte reserved1;                                                            // +1  : 110     
            public UInt16 Port;                                                             // +2  : 112     
            public byte Status;                                                             // +1  : 113     
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public String DeviceName;                                          // +10 : 123     
            byte reserved2;                                                             // +1  : 124     
            public UInt16 HttpPort;                                                         // +2  : 126     
            public UInt16 DevicePort;                                                       // +2  : 128     
            public UInt16 TcpPort;                                                          // +2  : 130     
            public UInt16 UdpPort;                                                          // +2  : 132     
            public UInt16 UploadPort;                                                       // +2  : 134     
            public UInt16 MulticastPort;                                                    // +2  : 136     
            public byte NetworkMode;                                                        // +1  : 137     
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String DdnsUrl;                                             // +128: 265     
            public byte IpSetting;                                                          // +1  : 266     
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 68)]
            public String RemoteName;                                          // +68 : 334     
        }

        /// <summary>
        /// DeviceFound is raised from the socket's receive callback and DiscoveryCompleted from the
        /// timer's thread-pool thread, so handlers run off the thread that called StartDiscovery.
        /// </summary>
        public event OnDeviceFoundEvent DeviceFound;
        public event OnDiscoveryCompletedEvent DiscoveryCompleted;

        /// <summary>
        /// These strings are published unchanged in every discovery event as the organization and
        /// driver names, and DiscoveryName is used as the trace source.
        /// </summary>
        private const string Manufacturer = "Samsung";
        private const string UnitName = "Samsung Mobile NVR";
        private const string DiscoveryName = "Sunapi Discovery";
        private const Int32 DiscoveryPort = 7603;
        private const Int32 DiscoveryListenPort = 7613; // matches the source port of the discovery request
        /// <summary>
        /// The quiet period in milliseconds: the timer fires this long after discovery starts or
        /// after the most recent reply.
        /// </summary>
        private const Int32 DiscoveryTimeout = 10000;

        private UdpClient m_udpListener;
        /// <summary>
        /// Blocks a second StartDiscovery while one is running, and makes Receive ignore
        /// completions that arrive after StopDiscovery.
        /// </summary>
        private bool m_listening;
        private readonly System.Timers.Timer m_discoveryCompletedTimer;
        private bool m_disposed;

        /// <summary>The scan request's destination (SunapiDriverConfiguration's DiscoveryScanAddress).</summary>
        public string ScanAddress { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only unhooks OnTimerElapsed, so a later tick no longer stops discovery or raises
        /// DiscoveryCompleted; the flag is set on every call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Free managed objects.
                    m_discoveryCompletedTimer.Elapsed -= OnTimerElapsed;
                }
            }
            m_disposed = true;
        }

        public SunapiUnitDriverBinaryDiscovery()
        {
            m_discoveryCompletedTimer = new System.Timers.Timer();
            m_discoveryCompletedTimer.Elapsed += OnTimerElapsed;
            m_discoveryCompletedTimer.Interval = DiscoveryTimeout;
            m_listening = false;
            // ScanAddress is read from the loaded configuration once, here. Assigning the property
            // later changes the target of the next StartDiscovery.
            LoadDriverConfigurationHelpers.LoadDriverConfiguration(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetType().Assembly.Location), "SunapiDriverConfiguration.xml"), out SunapiDriverConfiguration config);
            ScanAddress = config.DiscoveryScanAddress;
        }

        public void StartDiscovery()
        {
            if (m_listening)
                return;

            try
            {
                // The flag is set before any socket work so that a repeated call returns early;
                // the catch clears it again.
                m_listening = true;

                // Create UDP client
                m_udpListener = new UdpClient(DiscoveryListenPort);

                // Start async receiving
                m_discoveryCompletedTimer.Start();

                // Receiving begins before the request is sent, so a quick reply cannot arrive
                // before anything is listening.
                m_udpListener.BeginReceive(Receive, null);

                // Send request
                UdpClient udpSender = new UdpClient();
                byte[] request = GetRequest();
                // IPAddress.Parse throws on a malformed ScanAddress; the catch then logs the error
                // and still starts the timer.
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ScanAddress), DiscoveryPort);
                udpSender.Send(request, request.Length, endPoint);
                udpSender.Close();
            }
            catch (Exception e)
            {
                // Clearing the flag lets a later StartDiscovery try again and makes Receive ignore
                // completions from a listener that was already created.
                m_listening = false;
                DebugTrace.Error(DiscoveryName, Guid.Empty, "Error while starting Sunapi discovery : ", e.Message);
                // Still end the discovery so DiscoveryCompleted is raised.
                m_discoveryCompletedTimer.Start();
            }
        }

        public void StopDiscovery()
        {
            // Closing the listener completes the pending BeginReceive; Receive then sees the
            // cleared flag and returns without calling EndReceive. Calling this before any start
            // is allowed because the listener is checked for null.
            m_listening = false;
            if(m_udpListener != null)
            {
                m_udpListener.Close();
            }
            m_discoveryCompletedTimer.Stop();
        }

        private byte[] GetRequest()
        {
            // Only Mode is set; every other field keeps its default and is marshalled into the
            // fixed 262-byte layout.
            SunapiDiscoveryRequest request = new SunapiDiscoveryRequest();
            request.Mode = SamsungDiscoveryIpScannerMode.ScanRequest;

            return ByteArrayHelpers.StructureToByteArray(request);
        }

        private void Receive(IAsyncResult ar)
        {
            // Once listening stops, a completion is dropped and no new receive is posted, which
            // ends the receive loop.
            if (m_listening)
            {
                try
                {
                    // Every time we have successfully received an answer, we reset the timer
                    m_discoveryCompletedTimer.Stop();
                    m_discoveryCompletedTimer.Start();

                    // Receive UDP packet
                    IPEndPoint masterCameraEndpoint = new IPEndPoint(IPAddress.Any, DiscoveryListenPort);

                    // The next receive is posted right after the datagram is taken and before it
                    // is parsed, so a malformed packet that throws below does not stop later
                    // replies from being read.
                    byte[] bytes = m_udpListener.EndReceive(ar, ref masterCameraEndpoint);
                    m_udpListener.BeginReceive(Receive, null);

                    // Convert from byte array to response struct
                    object data = default(SunapiDiscoveryResponse);
                    // The struct is boxed as object so the helper can fill it through ref; the
                    // cast below unboxes the filled copy.
                    ByteArrayHelpers.ByteArrayToStructure(bytes, ref data);

                    // Fire an event with the discovery event
                    OnDiscoveryEvent evt = GetDiscoveryEvent((SunapiDiscoveryResponse)data);
                    // A null event means the datagram was not a scan response, so nothing is
                    // raised.
                    if (evt != null)
                    {
                        if (DeviceFound != null)
                            DeviceFound(evt);
                    }
                }
                catch (Exception e)
                {
                    // Parse and handler failures are logged as warnings and swallowed; the timer
                    // has already been restarted for this packet.
                    DebugTrace.Warning(DiscoveryName, Guid.Empty, "Sunapi discovery error while receiving : ", e.Message);
                }
            }
        }

        private OnDiscoveryEvent GetDiscoveryEvent(SunapiDiscoveryResponse response)
        {
            // Any other mode, including the apply and error replies, produces no event.
            if (response.Mode != SamsungDiscoveryIpScannerMode.ScanResponse)
                return null;

            var evt = new OnDiscoveryEvent { DiscoveryEventType = DiscoveryEventType.UnitDiscovered };

            // The entity guid is derived from the MAC string in the reply and is also published
            // below as the unit guid.
            evt.EntityGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(130u, response.MacAddr);

            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamCaption, response.DeviceName);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamChannelCaption, response.DeviceName);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamOrganizationName, Manufacturer);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamDriverName, UnitName);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamMacAddress, response.MacAddr);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamIpAddressV4, response.IpAddr);
            // The response's Port field, not HttpPort, is what is published as the HTTP port.
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamHttpPort, (int)response.Port);
            // The "B" format writes the guid in braces, for example
            // {00000000-0000-0000-0000-000000000000}.
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamUnitGuid, evt.EntityGuid.ToString("B"));
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamCaptionBasedOnChannelExistence, true);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamCaptionBasedOnUnitExistence, true);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamDepreferUnit, false);
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamExtensionUnitClass, ExtensionUnitClass.NONE.ToString());
            evt.Params.UpdateOrAdd(ParameterType.DiscoveryParamExtensionSslStatus, ExtensionSslStatus.NotSupported.ToString());

            return evt;
        }

        /// <summary>
        /// Runs after DiscoveryTimeout with no reply. It stops the listener first, then copies
        /// DiscoveryCompleted into a local so that an unsubscribe between the null check and the
        /// call cannot make it null.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs eventArgs)
        {
            StopDiscovery();
            var evt = DiscoveryCompleted;
            if (evt != null)
                evt();
        }
    }
}
