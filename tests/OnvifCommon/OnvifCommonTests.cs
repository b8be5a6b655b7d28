/*
 * Checks the OnvifCommon helpers that the ONVIF drivers' connect, capabilities and configuration
 * jobs rely on. The connection tests set credentials or a clock offset on an OnvifDevice and run
 * EstablishConnection synchronously through Connect, which returns the filled ResponseMsg and the
 * network interfaces read, if any. The other tests call static helpers with hand-built ONVIF
 * types. Options supplies the H264 ranges and H264Profile1080 a profile, and these show how a
 * stream request maps onto unit ranges and how a configuration is capped. The last tests build
 * network interface changes from a SetConfigParams request and turn relay outputs into output pin
 * caps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devices;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using OnvifCommon;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;
using Xunit;

namespace Tests.Onvif
{
    /// <summary>
    /// 059 OnvifCommon: the rules the ONVIF drivers' connect, capabilities and configuration jobs
    /// rest on (the connection with its auth fallback runs against the ONVIF device stand-in).
    /// </summary>
    public class OnvifCommonTests : IDisposable
    {
        private readonly OnvifDevice m_device = new OnvifDevice();

        public OnvifCommonTests()
        {
            m_device.Start(System.Net.IPAddress.Loopback, new[] { OnvifProxyTests.FreePort() });
        }

        public void Dispose() { m_device.Dispose(); }

        /// <summary>
        /// ResponseParams is created up front so the status the helper writes can be read back
        /// afterwards. read stays null unless the helper's callback runs, which the wrong-password
        /// test relies on. The dispatcher is disposed before returning, and a connection that does
        /// not end within 30000 ms fails the test.
        /// </summary>
        private ResponseMsg Connect(OnvifConnectParams connectParams, out NetworkInterface[] nics)
        {
            var responseMsg = new ResponseMsg { ResponseParams = new ResponseParams() };
            NetworkInterface[] read = null;
            using (var dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, "OnvifCommonTests"))
            {
                var queue = new DispatcherQueue("OnvifCommonTests", dispatcher);
                Assert.True(CcrHelpers.CcrSyncTask(queue, new SafeIterativeTask(() =>
                    OnvifCommonHelpers.EstablishConnection(queue, connectParams, responseMsg, result => read = result)), 30000), "the connection never ended");
            }
            nics = read;
            return responseMsg;
        }

        /// <summary>
        /// The unit is addressed by loopback IPv4 and the device's port, cast to uint. Null user
        /// and password mean no credentials are offered.
        /// </summary>
        private OnvifConnectParams Params(string user, string password)
        {
            return new OnvifConnectParams { IPv4 = "127.0.0.1", ControlPort = (uint)m_device.Port, UserName = user, Password = password };
        }

        [Fact]
        public void A_refused_first_attempt_is_retried_with_a_username_token()
        {
            // Once credentials are set, the device demands authentication.
            m_device.SetCredentials("admin", "secret");
            var connectParams = Params("admin", "secret");
            NetworkInterface[] nics;
            var responseMsg = Connect(connectParams, out nics);
            Assert.True(responseMsg.IsOk(), responseMsg.ResponseParams.StatusDetails);
            // The helper writes the method that worked back into the passed params, which is why
            // the test keeps its own reference to them.
            Assert.Equal(AuthenticationMethod.UsernameToken, connectParams.AuthMethod);
            // On success the callback delivers the device's interfaces, here one with token eth0.
            Assert.Equal("eth0", nics.Single().token);
        }

        [Fact]
        public void A_wrong_password_gives_unauthorized()
        {
            m_device.SetCredentials("admin", "secret");
            NetworkInterface[] nics;
            var responseMsg = Connect(Params("admin", "wrong"), out nics);
            // A wrong password produces Unauthorized with a fixed message. The callback never
            // runs, so nics stays null.
            Assert.Equal(StatusCode.Unauthorized, responseMsg.ResponseParams.StatusCode);
            Assert.Equal("Unable to authenticate to unit.", responseMsg.ResponseParams.StatusDetails);
            Assert.Null(nics);
        }

        [Fact]
        public void A_secured_unit_without_credentials_says_they_are_missing()
        {
            m_device.SetCredentials("admin", "secret");
            NetworkInterface[] nics;
            var responseMsg = Connect(Params(null, null), out nics);
            Assert.Equal(StatusCode.Unauthorized, responseMsg.ResponseParams.StatusCode);
            // The status is still Unauthorized, but the detail text separates missing credentials
            // from wrong ones.
            Assert.Equal("Missing Username and/or Password.", responseMsg.ResponseParams.StatusDetails);
        }

        [Fact]
        public void The_unit_clock_offset_is_kept_in_the_connect_params()
        {
            // The device clock is set one hour ahead, and no credentials are needed.
            m_device.ClockOffset = TimeSpan.FromHours(1);
            var connectParams = Params(null, null);
            NetworkInterface[] nics;
            Assert.True(Connect(connectParams, out nics).IsOk());
            // The offset is stored on the params as positive when the unit is ahead. The 59–61
            // minute window allows for time passing during the exchange.
            Assert.InRange(connectParams.TimeDiff.TotalMinutes, 59, 61);
        }

        /// <summary>
        /// The unit's options: quality 1–5, three 16:9 resolutions, GOV length 1–60, 1–30 fps,
        /// 64–8000 bitrate in the extension, and Main as the only H264 profile.
        /// </summary>
        private static VideoEncoderConfigurationOptions Options()
        {
            return new VideoEncoderConfigurationOptions
            {
                QualityRange = new IntRange { Min = 1, Max = 5 },
                H264 = new H264Options
                {
                    ResolutionsAvailable = new[] { new VideoResolution { Width = 1920, Height = 1080 }, new VideoResolution { Width = 1280, Height = 720 }, new VideoResolution { Width = 640, Height = 480 } },
                    GovLengthRange = new IntRange { Min = 1, Max = 60 },
                    FrameRateRange = new IntRange { Min = 1, Max = 30 },
                    EncodingIntervalRange = new IntRange { Min = 1, Max = 1 },
                    H264ProfilesSupported = new[] { H264Profile.Main }
                },
                Extension = new VideoEncoderOptionsExtension { H264 = new H264Options2 { BitrateRange = new IntRange { Min = 64, Max = 8000 } } }
            };
        }

        /// <summary>
        /// A fresh object on every call, so tests can change it freely. It uses Baseline, which
        /// Options does not list as supported, and quality 3 and GOV 30, which are inside the
        /// ranges.
        /// </summary>
        private static Profile H264Profile1080()
        {
            return new Profile
            {
                token = "profile_1",
                VideoSourceConfiguration = new VideoSourceConfiguration { token = "vsc0" },
                VideoEncoderConfiguration = new VideoEncoderConfiguration
                {
                    token = "enc0", Encoding = VideoEncoding.H264, Quality = 3,
                    Resolution = new VideoResolution { Width = 1920, Height = 1080 },
                    H264 = new H264Configuration { GovLength = 30, H264Profile = H264Profile.Baseline },
                    RateControl = new VideoRateControl { FrameRateLimit = 25, EncodingInterval = 1, BitrateLimit = 4096 }
                }
            };
        }

        [Fact]
        public void A_stream_request_is_mapped_onto_the_unit_ranges_its_caps_recorded()
        {
            var profile = H264Profile1080();
            // The profile dictionary below holds the same profile under its token, which makes
            // HasValidProfile return true.
            var streamCaps = OnvifMediaHelpers.BuildVideoStreamCaps(profile, Options(), new EntityCapsConfiguration(), 1, false, true);
            Assert.True(OnvifMediaHelpers.HasValidProfile(streamCaps, new Dictionary<string, Profile> { { "profile_1", profile } }));

            // Entity caps are built the way a stored entity would hold them: the stream caps and
            // internal caps are copied in, and the codec is set to h264.
            var entityCaps = new EntityCaps();
            entityCaps.Params.DeepCopyFrom(streamCaps.Capabilities);
            entityCaps.Params.UpdateOrAdd(ParameterType.VideoInputCodec, "h264");
            entityCaps.InternalParams.DeepCopyFrom(streamCaps.InternalCapabilities);
            var request = new SetConfigParams();
            // Both requested values are above the unit ranges: quality 100 against 1–5, and GOP 90
            // against 1–60.
            request.Params.UpdateOrAdd(ParameterType.VideoInputQuality, 100);
            request.Params.UpdateOrAdd(ParameterType.VideoInputGopSize, 90);
            var vec = profile.VideoEncoderConfiguration.PartialDeepCopy();

            Assert.True(OnvifMediaHelpers.BuildVideoEncoderConfiguration(entityCaps, request, ref vec));
            // Worked through: quality 100 ends at 5, the top of the range; GOP 90 is cut to 60;
            // and Baseline is replaced by Main, the only supported profile. The method returns
            // true, showing the configuration was built.
            Assert.Equal(5, vec.Quality);
            Assert.Equal(60, vec.H264.GovLength);
            Assert.Equal(H264Profile.Main, vec.H264.H264Profile);
        }

        [Fact]
        public void A_configuration_is_capped_to_the_unit_options()
        {
            var vec = H264Profile1080().VideoEncoderConfiguration;
            // Every field is pushed past the options: the resolution is not offered, and quality
            // 10, GOV 100, 60 fps and bitrate 99999 all exceed their maximums.
            vec.Resolution = new VideoResolution { Width = 1600, Height = 900 };
            vec.Quality = 10;
            vec.H264.GovLength = 100;
            vec.RateControl.FrameRateLimit = 60;
            vec.RateControl.BitrateLimit = 99999;
            OnvifMediaHelpers.CapVECAccordingToVECOptions(Options(), ref vec);
            // Each value is cut to its range maximum (5, 60, 30, 8000). The unoffered 1600x900
            // becomes 1280x720.
            Assert.Equal("1280x720 5 60 30 8000", $"{vec.Resolution.Width}x{vec.Resolution.Height} {vec.Quality} {vec.H264.GovLength} {vec.RateControl.FrameRateLimit} {vec.RateControl.BitrateLimit}");
        }

        [Fact]
        public void The_nearest_resolution_keeps_the_aspect_ratio_first()
        {
            var available = new[] { new VideoResolution { Width = 1280, Height = 960 }, new VideoResolution { Width = 1280, Height = 720 }, new VideoResolution { Width = 640, Height = 360 } };
            // The request is 1024x768, a 4:3 size. Only 1280x960 shares that ratio, so it wins
            // over the 16:9 sizes whatever their distance.
            var nearest = OnvifMediaHelpers.GetNearestResolution(new VideoResolution { Width = 1024, Height = 768 }, available);
            Assert.Equal(960, nearest.Height);
        }

        [Fact]
        public void An_audio_request_below_every_allowed_value_takes_the_lowest_one()
        {
            var aec = new AudioEncoderConfiguration { Encoding = AudioEncoding.G711, Bitrate = 8, SampleRate = 4 };
            // The lists are unsorted, with 16 last. A bitrate of 8 is below all three values and a
            // sample rate of 4 is below both.
            var option = new AudioEncoderConfigurationOption { Encoding = AudioEncoding.G711, BitrateList = new[] { 64, 32, 16 }, SampleRateList = new[] { 8, 16 } };
            OnvifMediaHelpers.CapAECAccordingToAECOptions(new AudioEncoderConfigurationOptions { Options = new[] { option } }, ref aec);
            // Each below-range value takes the smallest allowed value, found by value rather than
            // position: bitrate 16 and sample rate 8.
            Assert.Equal("16 8", $"{aec.Bitrate} {aec.SampleRate}");
        }

        [Fact]
        public void An_ipv4_change_keeps_the_link_mtu_and_dhcp_prefix()
        {
            // The interface has link settings, MTU 1500 and only a DHCP address with prefix 16.
            // The request then turns DHCP off and sets a new address.
            var link = new NetworkInterfaceConnectionSetting { AutoNegotiation = true, Speed = 100, Duplex = Duplex.Full };
            var nic = new NetworkInterface
            {
                Link = new NetworkInterfaceLink { OperSettings = link },
                Info = new NetworkInterfaceInfo { MTU = 1500, MTUSpecified = true },
                IPv4 = new IPv4NetworkInterface { Config = new IPv4Configuration { FromDHCP = new PrefixedIPv4Address { Address = "10.0.0.5", PrefixLength = 16 } } }
            };
            var request = new SetConfigParams();
            request.Params.UpdateOrAdd(ParameterType.IpAddress, "10.0.0.9");
            request.Params.UpdateOrAdd(ParameterType.Dhcp, false);

            var set = OnvifDeviceHelpers.BuildNetworkInterfaceSetConfiguration(request, ref nic);
            // The link settings are the same object as the interface's OperSettings, not a copy.
            Assert.Same(link, set.Link);
            Assert.Equal(1500, set.MTU);
            Assert.True(set.IPv4.DHCPSpecified && !set.IPv4.DHCP);
            Assert.Equal("10.0.0.9/16", set.IPv4.Manual[0].Address + "/" + set.IPv4.Manual[0].PrefixLength);
            // The interface has no IPv6, so the change carries none.
            Assert.Null(set.IPv6);
        }

        [Fact]
        public void An_ipv4_address_is_set_on_an_interface_with_neither_a_manual_nor_a_dhcp_address()
        {
            // With no manual or DHCP address to take a prefix from, the requested address is still
            // written as the first manual entry.
            var nic = new NetworkInterface { IPv4 = new IPv4NetworkInterface { Config = new IPv4Configuration() } };
            var request = new SetConfigParams();
            request.Params.UpdateOrAdd(ParameterType.IpAddress, "10.0.0.9");

            var set = OnvifDeviceHelpers.BuildNetworkInterfaceSetConfiguration(request, ref nic);
            Assert.Equal("10.0.0.9", set.IPv4.Manual[0].Address);
        }

        [Fact]
        public void An_ipv6_change_takes_a_prefix_length_and_dhcp_auto()
        {
            // The DHCP list is empty and the only address came from router advertisement, so that
            // address is the one the change builds on.
            var nic = new NetworkInterface
            {
                IPv6 = new IPv6NetworkInterface { Config = new IPv6Configuration { FromDHCP = new PrefixedIPv6Address[0], FromRA = new[] { new PrefixedIPv6Address { Address = "2001:db8::5", PrefixLength = 64 } } } }
            };
            var request = new SetConfigParams();
            // The mask is given as "prefix48", from which a prefix length of 48 is taken.
            request.Params.UpdateOrAdd(ParameterType.SubnetMask, "prefix48");
            request.Params.UpdateOrAdd(ParameterType.Dhcp, true);

            var set = OnvifDeviceHelpers.BuildNetworkInterfaceSetConfiguration(request, ref nic, false);
            Assert.Equal(IPv6DHCPConfiguration.Auto, set.IPv6.DHCP);
            // The address from the RA list keeps its value but takes the requested prefix, so
            // 2001:db8::5/64 becomes 2001:db8::5/48.
            Assert.Equal("2001:db8::5/48", set.IPv6.Manual[0].Address + "/" + set.IPv6.Manual[0].PrefixLength);
            // IPv4 comes back enabled even though the interface had no IPv4 section, in this call
            // with false as the last argument.
            Assert.True(set.IPv4.Enabled);
        }

        [Fact]
        public void Relay_outputs_become_numbered_output_pins_with_their_token()
        {
            // Pins are numbered from 1 in input order. Each keeps its relay token in the internal
            // caps, so a later command can be mapped back to the relay.
            var caps = OnvifDeviceIOHelpers.BuildDigitalOutputsCaps(new[] { new RelayOutput { token = "relay0" }, new RelayOutput { token = "relay1" } }).ToList();
            Assert.Equal(new[] { "Output Pin 1", "Output Pin 2" }, caps.Select(c => c.Name));
            Assert.All(caps, c => Assert.Equal(EntityType.OutputPin, c.Type));
            Assert.Equal("relay1", caps[1].InternalCapabilities[ParameterType.Internal_ONVIF_EntityToken].Value);
        }
    }
}
