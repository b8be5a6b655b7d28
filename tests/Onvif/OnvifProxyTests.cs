/*
 * Checks the ONVIF service proxies against an OnvifDevice over WCF, both in the messages they send
 * and in how they read the replies. xUnit builds a new instance for every test, so each test gets
 * its own device listening on loopback at a freshly chosen port, and Dispose stops that device.
 * Factory opens a ChannelFactory with SOAP 1.2 text encoding over HTTP to a service path under the
 * device's base address. Each test creates a channel, calls one operation and compares fields of
 * the typed reply with what the device returns. The first test only inspects the proxy assembly by
 * reflection and sends no messages.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using Devices;
using Xunit;
using Dev = OnvifServicesLatest.Device;
using Med = OnvifServicesLatest.Media;

namespace Tests.Onvif
{
    /// <summary>
    /// The ONVIF proxies (stubs/OnvifServices) against the ONVIF device stand-in, over Mono's WCF:
    /// the messages they write are the ones a device reads, and they read what it answers.
    /// </summary>
    public class OnvifProxyTests : IDisposable
    {
        /// <summary>
        /// One device per test instance. The constructor starts it and Dispose stops it.
        /// </summary>
        private readonly OnvifDevice m_device = new OnvifDevice();

        public OnvifProxyTests()
        {
            m_device.Start(IPAddress.Loopback, new[] { FreePort() });
        }

        public void Dispose() { m_device.Dispose(); }

        /// <summary>
        /// Binding to port 0 makes the operating system choose an unused port. Its number is read
        /// back, and the listener is stopped so the device can bind that port. The other Onvif test
        /// classes call this too.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private ChannelFactory<T> Factory<T>(string path)
        {
            // SOAP 1.2 is the message version ONVIF services use. The binding has no security
            // element, so requests carry no credentials.
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap12, Encoding.UTF8), new HttpTransportBindingElement());
            // The service paths have no leading slash, so this relies on BaseAddress ending with
            // one.
            return new ChannelFactory<T>(binding, new EndpointAddress(m_device.BaseAddress + path));
        }

        [Fact]
        public void Every_proxy_contract_is_a_valid_wcf_contract()
        {
            // Looks at every interface in the proxy assembly that declares
            // ServiceContractAttribute directly, since inherited attributes are excluded.
            var contracts = typeof(Dev.DeviceChannel).Assembly.GetTypes()
                .Where(t => t.IsInterface && t.GetCustomAttributes(typeof(ServiceContractAttribute), false).Any()).ToList();
            // Guards against the loop below passing with nothing to check.
            Assert.NotEmpty(contracts);
            foreach (var contract in contracts)
                Assert.NotNull(ContractDescription.GetContract(contract));
        }

        [Fact]
        public void Device_information_and_capabilities_come_back_from_the_device()
        {
            var factory = Factory<Dev.DeviceChannel>("onvif/device_service");
            var channel = factory.CreateChannel();
            // Request and response are wrapper message types, with the fields read straight off
            // the reply.
            var info = channel.GetDeviceInformation(new Dev.GetDeviceInformationRequest(new Dev.GetDeviceInformation()));
            Assert.Equal("Lantedor Test", info.Manufacturer);
            Assert.Equal("OnvifStandIn", info.Model);
            Assert.Equal("SN0001", info.SerialNumber);

            // Asking for All makes the device fill in every capability section that is read below.
            var caps = channel.GetCapabilities(new Dev.GetCapabilitiesRequest(new[] { OnvifServicesLatest.CapabilityCategory.All }));
            // The XAddr values are built from the same base address, so they point at the port
            // this test chose.
            Assert.Equal(m_device.BaseAddress + "onvif/media_service", caps.Capabilities.Media.XAddr);
            Assert.Equal(m_device.BaseAddress + "onvif/ptz_service", caps.Capabilities.PTZ.XAddr);
            Assert.True(caps.Capabilities.Events.WSPullPointSupport);
            factory.Close();
        }

        [Fact]
        public void Profiles_and_stream_uri_come_back_from_the_media_service()
        {
            var factory = Factory<Med.MediaChannel>("onvif/media_service");
            var channel = factory.CreateChannel();
            var profiles = channel.GetProfiles(new Med.GetProfilesRequest(new Med.GetProfiles())).Profiles;
            Assert.Equal(2, profiles.Length);
            Assert.Equal("profile_1", profiles[0].token);
            // The @ prefix is needed because fixed is a C# keyword used as a generated field name.
            Assert.True(profiles[0].@fixed);
            Assert.Equal(1920, profiles[0].VideoEncoderConfiguration.Resolution.Width);
            // The second profile is read separately to check that array order and encoder settings
            // survive deserialization.
            Assert.Equal(OnvifServicesLatest.VideoEncoding.H264, profiles[1].VideoEncoderConfiguration.Encoding);

            var uri = channel.GetStreamUri(new Med.GetStreamUriRequest(new Med.GetStreamUri
            {
                ProfileToken = "profile_2",
                StreamSetup = new OnvifServicesLatest.StreamSetup
                {
                    Stream = OnvifServicesLatest.StreamType.RTPUnicast,
                    Transport = new OnvifServicesLatest.Transport { Protocol = OnvifServicesLatest.TransportProtocol.RTSP }
                }
            }));
            // The expected URI is built from the device port and the requested token, so it shows
            // the token reached the device.
            Assert.Equal("rtsp://127.0.0.1:" + m_device.Port + "/profile_2", uri.GetStreamUriResponse.MediaUri.Uri);
            factory.Close();
        }

        [Fact]
        public void An_unknown_profile_is_a_soap_fault()
        {
            var factory = Factory<Med.MediaChannel>("onvif/media_service");
            var channel = factory.CreateChannel();
            // ThrowsAny also accepts derived types such as FaultException<T>. The unknown token is
            // expected to be echoed in the fault text.
            var fault = Assert.ThrowsAny<FaultException>(() => channel.GetProfile(new Med.GetProfileRequest(new Med.GetProfile { ProfileToken = "nope" })));
            Assert.Contains("nope", fault.Message);
            ((IClientChannel)channel).Abort();
            // Abort ends the channel and the factory without a closing exchange, and it succeeds
            // whatever state the fault left them in.
            factory.Abort();
        }
    }
}
