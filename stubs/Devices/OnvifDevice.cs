// Stand-in for an ONVIF camera (Profile S with PTZ, imaging and pull-point or pushed events): answers,
// over SOAP 1.2 on 127.0.0.1, the Device, Media, PTZ, Imaging and Events operations the drivers' jobs send, from a small
// state of its own. WS-UsernameToken is checked when credentials are set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>
    /// Devices OnvifDevice PORT (or: Devices onvif PORT): the device service at /onvif/device_service,
    /// media, PTZ and events beside it. Credentials, when set, are checked as a WS-UsernameToken.
    /// </summary>
    public sealed partial class OnvifDevice : IDevice
    {
        public static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        public static readonly XNamespace Tds = "http://www.onvif.org/ver10/device/wsdl";
        public static readonly XNamespace Trt = "http://www.onvif.org/ver10/media/wsdl";
        public static readonly XNamespace Tptz = "http://www.onvif.org/ver20/ptz/wsdl";
        public static readonly XNamespace Tev = "http://www.onvif.org/ver10/events/wsdl";
        public static readonly XNamespace Wsnt = "http://docs.oasis-open.org/wsn/b-2";
        public static readonly XNamespace Wsa = "http://www.w3.org/2005/08/addressing";
        public static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
        public static readonly XNamespace Ter = "http://www.onvif.org/ver10/error";
        public static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly object m_lock = new object();
        private Thread m_thread;
        private string m_user, m_password;

        // ---- the device's state
        public string Manufacturer = "Lantedor Test";
        public string Model = "OnvifStandIn";
        public string FirmwareVersion = "1.0";
        public string SerialNumber = "SN0001";
        public string HardwareId = "HW1";
        public string Hostname = "onvif-standin";
        public TimeSpan ClockOffset = TimeSpan.Zero;
        public readonly List<Profile> Profiles = new List<Profile>();
        public readonly Dictionary<string, bool> Relays = new Dictionary<string, bool> { { "relay0", false } };
        public readonly List<string> Scopes = new List<string> { "onvif://www.onvif.org/type/video_encoder", "onvif://www.onvif.org/hardware/OnvifStandIn" };
        public readonly Dictionary<string, PtzPosition> Presets = new Dictionary<string, PtzPosition>();
        public PtzPosition Position = new PtzPosition();
        public bool Moving;
        // Imaging service (image settings, focus and iris): served, and listed by GetCapabilities and
        // GetServices, once Imaging is set. Focus moves continuously in -1..1, iris ranges -10..0.
        public static readonly XNamespace Timg = "http://www.onvif.org/ver20/imaging/wsdl";
        public bool Imaging;
        public float Brightness = 50, Iris = -5;
        public string ExposureMode = "AUTO", FocusMode = "AUTO";
        public bool FocusMoving;
        // The topics GetEventProperties lists (children of its TopicSet).
        public readonly List<XElement> Topics = new List<XElement>();
        private readonly Dictionary<string, Subscription> m_subscriptions = new Dictionary<string, Subscription>();
        private int m_nextId = 1;

        // Network settings the device takes (SetNetworkInterfaces, SetNetworkDefaultGateway; a null
        // Gateway refuses GetNetworkDefaultGateway); and, when
        // ProfilePtzSpaces is set, the profiles' PTZ configurations name the node's velocity spaces.
        public string ManualAddress = "127.0.0.1", Gateway = "127.0.0.254";
        public int PrefixLength = 8;
        public bool? Dhcp;
        public bool ProfilePtzSpaces;
        // A vendor camera built on this one (NormetorCamera) answers media operations first (null: this
        // one answers) and adds its own parts to the profiles listed.
        public Func<string, XElement, XElement> VendorMediaOperation;
        public Action<Profile, XElement> VendorProfile;
        // A vendor camera built on this one answers its own (non-SOAP) HTTP pages on the same port:
        // it returns true for a request it answered.
        public Func<HttpListenerContext, bool> VendorHttp;

        public sealed class Profile
        {
            public string Token, Name, EncoderToken = "enc0", Encoding = "H264";
            public int Width = 1920, Height = 1080, FrameRate = 30, Bitrate = 4096;
            public bool Fixed;
            // A server's profiles name the camera (video source) they belong to; LastUpdate, when
            // set, goes out as a vendor "Lastupdate" element in the source configuration's extension.
            public string SourceToken = "vsrc0";
            public int? LastUpdate;
        }

        public sealed class PtzPosition
        {
            public float Pan, Tilt, Zoom;
        }

        private sealed class Subscription
        {
            public DateTime Termination;
            public string Consumer;   // a notification producer's subscriber, sent Notify by NotifyConsumers
            public readonly Queue<XElement> Messages = new Queue<XElement>();
        }

        public OnvifDevice()
        {
            Profiles.Add(new Profile { Token = "profile_1", Name = "MainStream", Fixed = true });
            Profiles.Add(new Profile { Token = "profile_2", Name = "SubStream", EncoderToken = "enc1", Width = 640, Height = 360, Bitrate = 512 });
        }

        public int Port { get; private set; }
        public IPAddress Address { get; private set; } = IPAddress.Loopback;
        public string BaseAddress { get { return "http://" + Address + ":" + Port + "/"; } }
        public string DeviceServiceAddress { get { return BaseAddress + "onvif/device_service"; } }

        /// <summary>Calls must carry a WS-UsernameToken of this user.</summary>
        public void SetCredentials(string user, string password)
        {
            m_user = user;
            m_password = password;
        }

        /// <summary>Queues an event for every subscription (topic, e.g. "tns1:Device/Trigger/Relay", and its data items).</summary>
        public void RaiseEvent(string topic, string sourceName, string sourceValue, string dataName, string dataValue)
        {
            lock (m_lock)
                foreach (var s in m_subscriptions.Values)
                    s.Messages.Enqueue(Notification(topic, sourceName, sourceValue, dataName, dataValue));
        }

        public void Start(IPAddress address, int[] ports)
        {
            Address = address;
            Port = ports[0];
            m_listener.Prefixes.Add(BaseAddress);
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true, Name = "onvif stand-in" };
            m_thread.Start();
        }

        public void Dispose()
        {
            try { m_listener.Stop(); } catch (Exception) { }
            m_listener.Close();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            if (VendorHttp != null && VendorHttp(context))
                return;
            int status = 200;
            XElement body;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                var envelope = XDocument.Parse(text).Root;
                var header = envelope.Element(S + "Header");
                var request = envelope.Element(S + "Body").Elements().First();
                // Every operation needs the token here, GetSystemDateAndTime and GetCapabilities
                // included, whereas an ONVIF device answers those pre-authentication calls without
                // credentials.
                if (m_user != null && !Authenticated(header))
                    throw new OnvifFault("Sender", "ter:NotAuthorized", null, "The user is not authorized.");
                lock (m_lock)
                    body = Dispatch(request, context.Request.Url.AbsolutePath);
            }
            catch (OnvifFault fault)
            {
                status = 500;
                body = fault.ToXml();
            }
            catch (Exception e)
            {
                status = 500;
                body = new OnvifFault("Receiver", "ter:Action", null, e.Message).ToXml();
            }
            var reply = new XDocument(new XElement(S + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "tt", Tt),
                new XAttribute(XNamespace.Xmlns + "ter", Ter),
                new XElement(S + "Body", body)));
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private bool Authenticated(XElement header)
        {
            var token = header?.Element(Wsse + "Security")?.Element(Wsse + "UsernameToken");
            if (token == null || (string)token.Element(Wsse + "Username") != m_user)
                return false;
            var nonce = Convert.FromBase64String((string)token.Element(Wsse + "Nonce") ?? "");
            var created = (string)token.Element(Wsu + "Created") ?? "";
            var all = nonce.Concat(Encoding.UTF8.GetBytes(created)).Concat(Encoding.UTF8.GetBytes(m_password)).ToArray();
            using (var sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(all)) == (string)token.Element(Wsse + "Password");
        }

        private XElement Dispatch(XElement request, string path)
        {
            var ns = request.Name.Namespace;
            var op = request.Name.LocalName;
            if (ns == Tds && op == "GetServices" && (Recordings || ServiceCapabilities)) return ProfileGServices(DeviceOperation(op, request), request);
            if (ns == Tds && op == "SystemReboot") Reboots++;
            if (ns == Tds) return DeviceOperation(op, request);
            if (ns == Trt && op == "GetServiceCapabilities" && ServiceCapabilities) return new XElement(Trt + "GetServiceCapabilitiesResponse", MediaServiceCapabilities());
            if (ns == Trt && (op == "StartMulticastStreaming" || op == "StopMulticastStreaming")) return Multicast(op, request);
            if (ns == Trt) return VendorMediaOperation?.Invoke(op, request) ?? MediaOperation(op, request);
            if (ns == Tptz) return PtzOperation(op, request);
            if (ns == Tev || ns == Wsnt) return EventOperation(op, request, path);
            if (ns == Timg && Imaging) return ImagingOperation(op, request);
            if ((ns == Tse || ns == Trp) && Recordings) return RecordingOperation(op, request);
            throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "Unknown operation " + request.Name);
        }

        // ---- Device service
        private XElement DeviceOperation(string op, XElement request)
        {
            switch (op)
            {
                case "GetDeviceInformation":
                    return new XElement(Tds + "GetDeviceInformationResponse",
                        new XElement(Tds + "Manufacturer", Manufacturer), new XElement(Tds + "Model", Model),
                        new XElement(Tds + "FirmwareVersion", FirmwareVersion), new XElement(Tds + "SerialNumber", SerialNumber),
                        new XElement(Tds + "HardwareId", HardwareId));
                case "GetCapabilities":
                    return new XElement(Tds + "GetCapabilitiesResponse", new XElement(Tds + "Capabilities",
                        new XElement(Tt + "Device", new XElement(Tt + "XAddr", DeviceServiceAddress),
                            new XElement(Tt + "IO", new XElement(Tt + "InputConnectors", 0), new XElement(Tt + "RelayOutputs", Relays.Count))),
                        new XElement(Tt + "Events", new XElement(Tt + "XAddr", BaseAddress + "onvif/event_service"),
                            new XElement(Tt + "WSSubscriptionPolicySupport", "false"), new XElement(Tt + "WSPullPointSupport", "true"),
                            new XElement(Tt + "WSPausableSubscriptionManagerInterfaceSupport", "false")),
                        Imaging ? new XElement(Tt + "Imaging", new XElement(Tt + "XAddr", BaseAddress + "onvif/imaging_service")) : null,
                        new XElement(Tt + "Media", new XElement(Tt + "XAddr", BaseAddress + "onvif/media_service"),
                            new XElement(Tt + "StreamingCapabilities", new XElement(Tt + "RTPMulticast", "false"),
                                new XElement(Tt + "RTP_TCP", "true"), new XElement(Tt + "RTP_RTSP_TCP", "true"))),
                        new XElement(Tt + "PTZ", new XElement(Tt + "XAddr", BaseAddress + "onvif/ptz_service"))));
                case "GetServices":
                    return new XElement(Tds + "GetServicesResponse",
                        Service(Tds.NamespaceName, "onvif/device_service", 2, 40), Service(Trt.NamespaceName, "onvif/media_service", 2, 40),
                        Service(Tptz.NamespaceName, "onvif/ptz_service", 2, 40), Service(Tev.NamespaceName, "onvif/event_service", 2, 40),
                        Imaging ? Service(Timg.NamespaceName, "onvif/imaging_service", 2, 40) : null);
                case "GetSystemDateAndTime":
                    var now = DateTime.UtcNow + ClockOffset;
                    return new XElement(Tds + "GetSystemDateAndTimeResponse", new XElement(Tds + "SystemDateAndTime",
                        new XElement(Tt + "DateTimeType", "Manual"), new XElement(Tt + "DaylightSavings", "false"),
                        new XElement(Tt + "TimeZone", new XElement(Tt + "TZ", "UTC0")),
                        new XElement(Tt + "UTCDateTime",
                            new XElement(Tt + "Time", new XElement(Tt + "Hour", now.Hour), new XElement(Tt + "Minute", now.Minute), new XElement(Tt + "Second", now.Second)),
                            new XElement(Tt + "Date", new XElement(Tt + "Year", now.Year), new XElement(Tt + "Month", now.Month), new XElement(Tt + "Day", now.Day)))));
                // Only UTCDateTime is taken. DateTimeType, DaylightSavings and TimeZone are
                // ignored, and GetSystemDateAndTime keeps reporting Manual and UTC0, whereas an
                // ONVIF device stores and reports what was set.
                case "SetSystemDateAndTime":
                    var utc = request.Element(Tds + "UTCDateTime");
                    if (utc != null)
                    {
                        var t = utc.Element(Tt + "Time");
                        var d = utc.Element(Tt + "Date");
                        var set = new DateTime((int)d.Element(Tt + "Year"), (int)d.Element(Tt + "Month"), (int)d.Element(Tt + "Day"),
                            (int)t.Element(Tt + "Hour"), (int)t.Element(Tt + "Minute"), (int)t.Element(Tt + "Second"), DateTimeKind.Utc);
                        ClockOffset = set - DateTime.UtcNow;
                    }
                    return new XElement(Tds + "SetSystemDateAndTimeResponse");
                case "GetHostname":
                    return new XElement(Tds + "GetHostnameResponse", new XElement(Tds + "HostnameInformation",
                        new XElement(Tt + "FromDHCP", "false"), new XElement(Tt + "Name", Hostname)));
                case "SetHostname":
                    Hostname = (string)request.Element(Tds + "Name");
                    return new XElement(Tds + "SetHostnameResponse");
                case "GetScopes":
                    return new XElement(Tds + "GetScopesResponse", Scopes.Select(s => new XElement(Tds + "Scopes",
                        new XElement(Tt + "ScopeDef", "Fixed"), new XElement(Tt + "ScopeItem", s))));
                case "GetNetworkInterfaces":
                    // The address, prefix length and DHCP flag answered here are fixed, so they
                    // never show the ManualAddress, PrefixLength and Dhcp that
                    // SetNetworkInterfaces stores, whereas an ONVIF device reports its current
                    // settings.
                    return new XElement(Tds + "GetNetworkInterfacesResponse", new XElement(Tds + "NetworkInterfaces",
                        new XAttribute("token", "eth0"), new XElement(Tt + "Enabled", "true"),
                        new XElement(Tt + "Info", new XElement(Tt + "Name", "eth0"), new XElement(Tt + "HwAddress", "00:11:22:33:44:55")),
                        new XElement(Tt + "IPv4", new XElement(Tt + "Enabled", "true"), new XElement(Tt + "Config",
                            new XElement(Tt + "Manual", new XElement(Tt + "Address", "127.0.0.1"), new XElement(Tt + "PrefixLength", 8)),
                            new XElement(Tt + "DHCP", "false")))));
                case "GetRelayOutputs":
                    return new XElement(Tds + "GetRelayOutputsResponse", Relays.Keys.Select(k => new XElement(Tds + "RelayOutputs",
                        new XAttribute("token", k), new XElement(Tt + "Properties", new XElement(Tt + "Mode", "Bistable"),
                            new XElement(Tt + "DelayTime", "PT0S"), new XElement(Tt + "IdleState", "open")))));
                case "SetRelayOutputState":
                    var relay = (string)request.Element(Tds + "RelayOutputToken");
                    if (relay == null || !Relays.ContainsKey(relay))
                        throw new OnvifFault("Sender", "ter:InvalidArgVal", "ter:RelayToken", "Unknown relay " + relay);
                    Relays[relay] = (string)request.Element(Tds + "LogicalState") == "active";
                    RaiseEventLocked("tns1:Device/Trigger/Relay", "RelayToken", relay, "LogicalState", Relays[relay] ? "active" : "inactive");
                    return new XElement(Tds + "SetRelayOutputStateResponse");
                case "GetNetworkDefaultGateway":
                    if (Gateway == null)
                        throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "No default gateway query.");
                    return new XElement(Tds + "GetNetworkDefaultGatewayResponse", new XElement(Tds + "NetworkGateway", new XElement(Tt + "IPv4Address", Gateway)));
                case "SetNetworkDefaultGateway":
                    Gateway = (string)request.Element(Tds + "IPv4Address") ?? Gateway;
                    return new XElement(Tds + "SetNetworkDefaultGatewayResponse");
                case "SetNetworkInterfaces":
                    var ipv4 = request.Element(Tds + "NetworkInterface")?.Element(Tt + "IPv4");
                    var manual = ipv4?.Element(Tt + "Manual");
                    ManualAddress = (string)manual?.Element(Tt + "Address") ?? ManualAddress;
                    PrefixLength = (int?)manual?.Element(Tt + "PrefixLength") ?? PrefixLength;
                    Dhcp = (bool?)ipv4?.Element(Tt + "DHCP") ?? Dhcp;
                    return new XElement(Tds + "SetNetworkInterfacesResponse", new XElement(Tds + "RebootNeeded", "false"));
                case "SystemReboot":
                    // Only Reboots is counted; the listener keeps answering at once, whereas a
                    // real device goes offline while it restarts.
                    return new XElement(Tds + "SystemRebootResponse", new XElement(Tds + "Message", "Rebooting"));
                default:
                    throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "Device operation " + op + " is not supported.");
            }
        }

        private XElement Service(string ns, string path, int major, int minor)
        {
            return new XElement(Tds + "Service", new XElement(Tds + "Namespace", ns), new XElement(Tds + "XAddr", BaseAddress + path),
                new XElement(Tds + "Version", new XElement(Tt + "Major", major), new XElement(Tt + "Minor", minor)));
        }

        // ---- Media service
        private XElement MediaOperation(string op, XElement request)
        {
            switch (op)
            {
                case "GetProfiles":
                    return new XElement(Trt + "GetProfilesResponse", Profiles.Select(p => ProfileXml(Trt + "Profiles", p)));
                case "GetProfile":
                    return new XElement(Trt + "GetProfileResponse", ProfileXml(Trt + "Profile", FindProfile((string)request.Element(Trt + "ProfileToken"))));
                case "CreateProfile":
                    var token = (string)request.Element(Trt + "Token") ?? "profile_" + (Profiles.Count + 1);
                    if (Profiles.Any(p => p.Token == token))
                        throw new OnvifFault("Sender", "ter:InvalidArgVal", "ter:ProfileExists", "Profile " + token + " exists.");
                    // The new profile takes the Profile defaults, including encoder token enc0,
                    // which profile_1 already uses, and the usual source and PTZ configurations.
                    // An ONVIF device creates the profile empty, with no configurations.
                    var created = new Profile { Token = token, Name = (string)request.Element(Trt + "Name") };
                    Profiles.Add(created);
                    return new XElement(Trt + "CreateProfileResponse", ProfileXml(Trt + "Profile", created));
                case "DeleteProfile":
                    var doomed = FindProfile((string)request.Element(Trt + "ProfileToken"));
                    if (doomed.Fixed)
                        throw new OnvifFault("Sender", "ter:Action", "ter:DeletionOfFixedProfile", "Profile " + doomed.Token + " is fixed.");
                    Profiles.Remove(doomed);
                    return new XElement(Trt + "DeleteProfileResponse");
                case "GetStreamUri":
                    var streamed = FindProfile((string)request.Element(Trt + "ProfileToken"));
                    return new XElement(Trt + "GetStreamUriResponse", new XElement(Trt + "MediaUri",
                        new XElement(Tt + "Uri", "rtsp://127.0.0.1:" + Port + "/" + streamed.Token),
                        new XElement(Tt + "InvalidAfterConnect", "false"), new XElement(Tt + "InvalidAfterReboot", "false"),
                        new XElement(Tt + "Timeout", "PT0S")));
                case "GetSnapshotUri":
                    var shot = FindProfile((string)request.Element(Trt + "ProfileToken"));
                    // A plain GET of this URI reaches Answer, which parses the empty body as SOAP
                    // and answers a 500 fault, unless VendorHttp takes the request. A camera would
                    // return an image.
                    return new XElement(Trt + "GetSnapshotUriResponse", new XElement(Trt + "MediaUri",
                        new XElement(Tt + "Uri", BaseAddress + "snapshot/" + shot.Token),
                        new XElement(Tt + "InvalidAfterConnect", "false"), new XElement(Tt + "InvalidAfterReboot", "false"),
                        new XElement(Tt + "Timeout", "PT0S")));
                case "GetVideoSources":
                    return new XElement(Trt + "GetVideoSourcesResponse", new XElement(Trt + "VideoSources", new XAttribute("token", "vsrc0"),
                        new XElement(Tt + "Framerate", 30), new XElement(Tt + "Resolution", new XElement(Tt + "Width", 1920), new XElement(Tt + "Height", 1080))));
                case "GetVideoSourceConfigurations":
                    return new XElement(Trt + "GetVideoSourceConfigurationsResponse", new XElement(Trt + "Configurations", new XAttribute("token", "vsc0"),
                        new XElement(Tt + "Name", "VideoSource"), new XElement(Tt + "UseCount", Profiles.Count), new XElement(Tt + "SourceToken", "vsrc0"),
                        new XElement(Tt + "Bounds", new XAttribute("x", 0), new XAttribute("y", 0), new XAttribute("width", 1920), new XAttribute("height", 1080))));
                case "GetVideoEncoderConfigurations":
                    return new XElement(Trt + "GetVideoEncoderConfigurationsResponse", Profiles.Select(p => EncoderXml(Trt + "Configurations", p)));
                case "GetGuaranteedNumberOfVideoEncoderInstances":
                    return new XElement(Trt + "GetGuaranteedNumberOfVideoEncoderInstancesResponse", new XElement(Trt + "TotalNumber", 2),
                        new XElement(Trt + "JPEG", 2), new XElement(Trt + "H264", 2), new XElement(Trt + "MPEG4", 0));
                case "GetVideoEncoderConfigurationOptions":
                    // Quality 1..10; H264 at 1920x1080 or 640x360, GOP 1..60, 1..30 fps.
                    Func<string, int, int, XElement> range = (n, min, max) => new XElement(Tt + n, new XElement(Tt + "Min", min), new XElement(Tt + "Max", max));
                    return new XElement(Trt + "GetVideoEncoderConfigurationOptionsResponse", new XElement(Trt + "Options", range("QualityRange", 1, 10),
                        new XElement(Tt + "H264",
                            new XElement(Tt + "ResolutionsAvailable", new XElement(Tt + "Width", 1920), new XElement(Tt + "Height", 1080)),
                            new XElement(Tt + "ResolutionsAvailable", new XElement(Tt + "Width", 640), new XElement(Tt + "Height", 360)),
                            range("GovLengthRange", 1, 60), range("FrameRateRange", 1, 30), range("EncodingIntervalRange", 1, 1),
                            new XElement(Tt + "H264ProfilesSupported", "Main"))));
                case "GetVideoEncoderConfiguration":
                    var encoderToken = (string)request.Element(Trt + "ConfigurationToken");
                    var owner = Profiles.FirstOrDefault(p => p.EncoderToken == encoderToken);
                    if (owner == null)
                        throw new OnvifFault("Sender", "ter:InvalidArgVal", "ter:NoConfig", "No encoder configuration " + encoderToken);
                    return new XElement(Trt + "GetVideoEncoderConfigurationResponse", EncoderXml(Trt + "Configuration", owner));
                case "SetVideoEncoderConfiguration":
                    var configuration = request.Element(Trt + "Configuration");
                    // The values are not checked against GetVideoEncoderConfigurationOptions, and
                    // Encoding, Quality and GovLength are ignored, whereas an ONVIF device faults
                    // on values outside its options.
                    var target = Profiles.FirstOrDefault(p => p.EncoderToken == (string)configuration.Attribute("token"));
                    if (target == null)
                        throw new OnvifFault("Sender", "ter:InvalidArgVal", "ter:NoConfig", "No encoder configuration " + (string)configuration.Attribute("token"));
                    var resolution = configuration.Element(Tt + "Resolution");
                    if (resolution != null)
                    {
                        target.Width = (int)resolution.Element(Tt + "Width");
                        target.Height = (int)resolution.Element(Tt + "Height");
                    }
                    var rate = configuration.Element(Tt + "RateControl");
                    if (rate != null)
                    {
                        target.FrameRate = (int)rate.Element(Tt + "FrameRateLimit");
                        target.Bitrate = (int)rate.Element(Tt + "BitrateLimit");
                    }
                    return new XElement(Trt + "SetVideoEncoderConfigurationResponse");
                default:
                    throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "Media operation " + op + " is not supported.");
            }
        }

        private Profile FindProfile(string token)
        {
            var profile = Profiles.FirstOrDefault(p => p.Token == token);
            if (profile == null)
                throw new OnvifFault("Sender", "ter:InvalidArgVal", "ter:NoProfile", "The requested profile token " + token + " does not exist.");
            return profile;
        }

        private XElement ProfileXml(XName name, Profile p)
        {
            var xml = new XElement(name, new XAttribute("token", p.Token), new XAttribute("fixed", p.Fixed ? "true" : "false"),
                new XElement(Tt + "Name", p.Name),
                new XElement(Tt + "VideoSourceConfiguration", new XAttribute("token", "vsc0"), new XElement(Tt + "Name", "VideoSource"),
                    new XElement(Tt + "UseCount", Profiles.Count), new XElement(Tt + "SourceToken", p.SourceToken),
                    new XElement(Tt + "Bounds", new XAttribute("x", 0), new XAttribute("y", 0), new XAttribute("width", 1920), new XAttribute("height", 1080)),
                    p.LastUpdate == null ? null : new XElement(Tt + "Extension", new XElement(Tt + "Extension", new XElement(XName.Get("Lastupdate", "urn:standin:vendor"), p.LastUpdate)))),
                EncoderXml(Tt + "VideoEncoderConfiguration", p),
                new XElement(Tt + "PTZConfiguration", new XAttribute("token", "ptz0"), new XElement(Tt + "Name", "PTZ"),
                    new XElement(Tt + "UseCount", Profiles.Count), new XElement(Tt + "NodeToken", "node0"),
                    ProfilePtzSpaces ? new XElement(Tt + "DefaultContinuousPanTiltVelocitySpace", PanTiltVelocitySpace) : null,
                    ProfilePtzSpaces ? new XElement(Tt + "DefaultContinuousZoomVelocitySpace", ZoomVelocitySpace) : null));
            VendorProfile?.Invoke(p, xml);
            return xml;
        }

        internal static XElement EncoderXml(XName name, Profile p)
        {
            return new XElement(name, new XAttribute("token", p.EncoderToken), new XElement(Tt + "Name", p.Name + "Encoder"),
                new XElement(Tt + "UseCount", 1), new XElement(Tt + "Encoding", p.Encoding),
                new XElement(Tt + "Resolution", new XElement(Tt + "Width", p.Width), new XElement(Tt + "Height", p.Height)),
                new XElement(Tt + "Quality", 5),
                new XElement(Tt + "RateControl", new XElement(Tt + "FrameRateLimit", p.FrameRate), new XElement(Tt + "EncodingInterval", 1),
                    new XElement(Tt + "BitrateLimit", p.Bitrate)),
                new XElement(Tt + "H264", new XElement(Tt + "GovLength", p.FrameRate), new XElement(Tt + "H264Profile", "Main")),
                new XElement(Tt + "Multicast", new XElement(Tt + "Address", new XElement(Tt + "Type", "IPv4"), new XElement(Tt + "IPv4Address", "0.0.0.0")),
                    new XElement(Tt + "Port", 0), new XElement(Tt + "TTL", 1), new XElement(Tt + "AutoStart", "false")),
                new XElement(Tt + "SessionTimeout", "PT60S"));
        }

        // ---- PTZ service
        private XElement PtzOperation(string op, XElement request)
        {
            switch (op)
            {
                case "GetNodes":
                    return new XElement(Tptz + "GetNodesResponse", new XElement(Tptz + "PTZNode", new XAttribute("token", "node0"),
                        new XElement(Tt + "Name", "PTZ"), new XElement(Tt + "SupportedPTZSpaces"),
                        new XElement(Tt + "MaximumNumberOfPresets", 16), new XElement(Tt + "HomeSupported", "true")));
                case "GetConfigurations":
                    return new XElement(Tptz + "GetConfigurationsResponse", new XElement(Tptz + "PTZConfiguration", new XAttribute("token", "ptz0"),
                        new XElement(Tt + "Name", "PTZ"), new XElement(Tt + "UseCount", Profiles.Count), new XElement(Tt + "NodeToken", "node0")));
                case "GetConfiguration":
                    return new XElement(Tptz + "GetConfigurationResponse", new XElement(Tptz + "PTZConfiguration", new XAttribute("token", "ptz0"),
                        new XElement(Tt + "Name", "PTZ"), new XElement(Tt + "UseCount", Profiles.Count), new XElement(Tt + "NodeToken", "node0"),
                        new XElement(Tt + "DefaultContinuousPanTiltVelocitySpace", PanTiltVelocitySpace),
                        new XElement(Tt + "DefaultContinuousZoomVelocitySpace", ZoomVelocitySpace)));
                // The configuration sent is ignored, so GetConfiguration keeps answering the same
                // fixed one.
                case "SetConfiguration":
                    return new XElement(Tptz + "SetConfigurationResponse");
                case "GetNode":
                    // One node with generic velocity spaces (-1..1) for continuous moves.
                    return new XElement(Tptz + "GetNodeResponse", new XElement(Tptz + "PTZNode", new XAttribute("token", "node0"),
                        new XElement(Tt + "Name", "PTZ"), new XElement(Tt + "SupportedPTZSpaces",
                            new XElement(Tt + "ContinuousPanTiltVelocitySpace", new XElement(Tt + "URI", PanTiltVelocitySpace), Range("XRange"), Range("YRange")),
                            new XElement(Tt + "ContinuousZoomVelocitySpace", new XElement(Tt + "URI", ZoomVelocitySpace), Range("XRange"))),
                        new XElement(Tt + "MaximumNumberOfPresets", 16), new XElement(Tt + "HomeSupported", "true")));
                case "GetPresetTours":
                    // One preset tour, idle.
                    return new XElement(Tptz + "GetPresetToursResponse", new XElement(Tptz + "PresetTour", new XAttribute("token", "tour0"),
                        new XElement(Tt + "Name", "Tour"), new XElement(Tt + "Status", new XElement(Tt + "State", "Idle")), new XElement(Tt + "AutoStart", "false")));
                case "GetStatus":
                    return new XElement(Tptz + "GetStatusResponse", new XElement(Tptz + "PTZStatus",
                        new XElement(Tt + "Position", new XElement(Tt + "PanTilt", new XAttribute("x", F(Position.Pan)), new XAttribute("y", F(Position.Tilt))),
                            new XElement(Tt + "Zoom", new XAttribute("x", F(Position.Zoom)))),
                        new XElement(Tt + "MoveStatus", new XElement(Tt + "PanTilt", Moving ? "MOVING" : "IDLE"), new XElement(Tt + "Zoom", Moving ? "MOVING" : "IDLE")),
                        new XElement(Tt + "UtcTime", XmlTime(DateTime.UtcNow + ClockOffset))));
                case "AbsoluteMove":
                    // Because this is not a relative move, an axis left out of Position is set to
                    // zero, whereas an ONVIF device leaves that axis where it is.
                    Position = Read(request.Element(Tptz + "Position"), Position, false);
                    return new XElement(Tptz + "AbsoluteMoveResponse");
                case "RelativeMove":
                    Position = Read(request.Element(Tptz + "Translation"), Position, true);
                    return new XElement(Tptz + "RelativeMoveResponse");
                case "ContinuousMove":
                    // Only Moving is set. Position never changes and no Timeout stops the move,
                    // whereas a camera moves until Stop or the timeout.
                    Moving = true;
                    return new XElement(Tptz + "ContinuousMoveResponse");
                case "Stop":
                    Moving = false;
                    return new XElement(Tptz + "StopResponse");
                case "GetPresets":
                    return new XElement(Tptz + "GetPresetsResponse", Presets.Select(p => new XElement(Tptz + "Preset", new XAttribute("token", p.Key),
                        new XElement(Tt + "Name", p.Key), new XElement(Tt + "PTZPosition",
                            new XElement(Tt + "PanTilt", new XAttribute("x", F(p.Value.Pan)), new XAttribute("y", F(p.Value.Tilt))),
                            new XElement(Tt + "Zoom", new XAttribute("x", F(p.Value.Zoom)))))));
                case "SetPreset":
                    var preset = (string)request.Element(Tptz + "PresetToken") ?? (string)request.Element(Tptz + "PresetName") ?? "preset" + Presets.Count;
                    if (!Presets.ContainsKey(preset) && Presets.Count >= 16)
                        throw new OnvifFault("Receiver", "ter:Action", "ter:TooManyPresets", "No room for another preset.");
                    Presets[preset] = new PtzPosition { Pan = Position.Pan, Tilt = Position.Tilt, Zoom = Position.Zoom };
                    return new XElement(Tptz + "SetPresetResponse", new XElement(Tptz + "PresetToken", preset));
                case "GotoPreset":
                case "RemovePreset":
                    var name = (string)request.Element(Tptz + "PresetToken");
                    if (name == null || !Presets.ContainsKey(name))
                        throw new OnvifFault("Sender", "ter:InvalidArgVal", "ter:NoToken", "No preset " + name);
                    if (op == "GotoPreset")
                        Position = new PtzPosition { Pan = Presets[name].Pan, Tilt = Presets[name].Tilt, Zoom = Presets[name].Zoom };
                    else
                        Presets.Remove(name);
                    return new XElement(Tptz + (op + "Response"));
                case "GotoHomePosition":
                    Position = new PtzPosition();
                    return new XElement(Tptz + "GotoHomePositionResponse");
                default:
                    throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "PTZ operation " + op + " is not supported.");
            }
        }

        private const string PanTiltVelocitySpace = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace";
        private const string ZoomVelocitySpace = "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace";

        private static XElement Range(string name)
        {
            return new XElement(Tt + name, new XElement(Tt + "Min", -1), new XElement(Tt + "Max", 1));
        }

        private static PtzPosition Read(XElement vector, PtzPosition from, bool relative)
        {
            var to = relative ? new PtzPosition { Pan = from.Pan, Tilt = from.Tilt, Zoom = from.Zoom } : new PtzPosition();
            var panTilt = vector?.Element(Tt + "PanTilt");
            var zoom = vector?.Element(Tt + "Zoom");
            if (panTilt != null)
            {
                to.Pan = (relative ? to.Pan : 0) + (float)panTilt.Attribute("x");
                to.Tilt = (relative ? to.Tilt : 0) + (float)panTilt.Attribute("y");
            }
            if (zoom != null)
                to.Zoom = (relative ? to.Zoom : 0) + (float)zoom.Attribute("x");
            return to;
        }

        // ---- Events service (pull point)
        private XElement EventOperation(string op, XElement request, string path)
        {
            switch (op)
            {
                case "GetEventProperties":
                    return new XElement(Tev + "GetEventPropertiesResponse",
                        new XElement(Tev + "TopicNamespaceLocation", "http://www.onvif.org/onvif/ver10/topics/topicns.xml"),
                        new XElement(Wsnt + "FixedTopicSet", "true"),
                        new XElement(XName.Get("TopicSet", "http://docs.oasis-open.org/wsn/t-1"), Topics));
                case "CreatePullPointSubscription":
                    var id = "sub" + m_nextId++;
                    // Any Filter or InitialTerminationTime in the request is ignored. Every raised
                    // event is queued to every subscription, and Termination is reported but never
                    // enforced, so the subscription never expires.
                    var subscription = new Subscription { Termination = DateTime.UtcNow + ClockOffset + TimeSpan.FromMinutes(1) };
                    m_subscriptions[id] = subscription;
                    return new XElement(Tev + "CreatePullPointSubscriptionResponse",
                        new XElement(Tev + "SubscriptionReference", new XElement(Wsa + "Address", BaseAddress + "onvif/subscription/" + id)),
                        new XElement(Wsnt + "CurrentTime", XmlTime(DateTime.UtcNow + ClockOffset)),
                        new XElement(Wsnt + "TerminationTime", XmlTime(subscription.Termination)));
                case "PullMessages":
                    var pulled = FindSubscription(path);
                    // Whatever is queued comes back at once, even when nothing is, whereas an
                    // ONVIF pull point holds the request until a message arrives or the request's
                    // Timeout runs out.
                    var limit = (int?)request.Element(Tev + "MessageLimit") ?? 10;
                    var messages = new List<XElement>();
                    while (pulled.Messages.Count > 0 && messages.Count < limit)
                        messages.Add(pulled.Messages.Dequeue());
                    return new XElement(Tev + "PullMessagesResponse",
                        new XElement(Tev + "CurrentTime", XmlTime(DateTime.UtcNow + ClockOffset)),
                        new XElement(Tev + "TerminationTime", XmlTime(pulled.Termination)), messages);
                case "Renew":
                    var renewed = FindSubscription(path);
                    // The requested TerminationTime is ignored, and the subscription always runs
                    // one minute from the device clock.
                    renewed.Termination = DateTime.UtcNow + ClockOffset + TimeSpan.FromMinutes(1);
                    return new XElement(Wsnt + "RenewResponse", new XElement(Wsnt + "TerminationTime", XmlTime(renewed.Termination)),
                        new XElement(Wsnt + "CurrentTime", XmlTime(DateTime.UtcNow + ClockOffset)));
                case "Unsubscribe":
                    FindSubscription(path);
                    m_subscriptions.Remove(path.Substring(path.LastIndexOf('/') + 1));
                    return new XElement(Wsnt + "UnsubscribeResponse");
                case "SetSynchronizationPoint":
                    // Nothing is queued here, whereas an ONVIF device sends the current state of
                    // its property events after a synchronization point.
                    return new XElement(Tev + "SetSynchronizationPointResponse");
                case "Subscribe":
                    // A notification producer's subscription: renewed and ended as a pull point's is.
                    var subscribed = "sub" + m_nextId++;
                    m_subscriptions[subscribed] = new Subscription { Termination = DateTime.UtcNow + ClockOffset + TimeSpan.FromMinutes(1),
                        Consumer = (string)request.Element(Wsnt + "ConsumerReference")?.Element(Wsa + "Address") };
                    return new XElement(Wsnt + "SubscribeResponse",
                        new XElement(Wsnt + "SubscriptionReference", new XElement(Wsa + "Address", BaseAddress + "onvif/subscription/" + subscribed)),
                        new XElement(Wsnt + "CurrentTime", XmlTime(DateTime.UtcNow + ClockOffset)),
                        new XElement(Wsnt + "TerminationTime", XmlTime(m_subscriptions[subscribed].Termination)));
                default:
                    throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "Event operation " + op + " is not supported.");
            }
        }

        /// <summary>Sends a Notify with the event to each notification producer subscriber (push events).</summary>
        public void NotifyConsumers(string topic, string sourceName, string sourceValue, string dataName, string dataValue)
        {
            List<KeyValuePair<string, Subscription>> pushed;
            lock (m_lock)
                pushed = m_subscriptions.Where(s => s.Value.Consumer != null).ToList();
            foreach (var s in pushed)
            {
                var message = Notification(topic, sourceName, sourceValue, dataName, dataValue);
                message.AddFirst(new XElement(Wsnt + "SubscriptionReference", new XElement(Wsa + "Address", BaseAddress + "onvif/subscription/" + s.Key)));
                var envelope = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "wsa", Wsa),
                    new XElement(S + "Header", new XElement(Wsa + "Action", "http://docs.oasis-open.org/wsn/bw-2/NotificationConsumer/Notify"),
                        new XElement(Wsa + "To", s.Value.Consumer)),
                    new XElement(S + "Body", new XElement(Wsnt + "Notify", message)));
                using (var client = new System.Net.WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/soap+xml; charset=utf-8";
                    client.UploadString(s.Value.Consumer, envelope.ToString(SaveOptions.DisableFormatting));
                }
            }
        }

        // ---- Imaging service
        private XElement ImagingOperation(string op, XElement request)
        {
            switch (op)
            {
                case "GetOptions":
                    return new XElement(Timg + "GetOptionsResponse", new XElement(Timg + "ImagingOptions",
                        new XElement(Tt + "Brightness", new XElement(Tt + "Min", 0), new XElement(Tt + "Max", 100)),
                        new XElement(Tt + "Exposure", new XElement(Tt + "Mode", "AUTO"), new XElement(Tt + "Mode", "MANUAL"),
                            new XElement(Tt + "Iris", new XElement(Tt + "Min", -10), new XElement(Tt + "Max", 0))),
                        new XElement(Tt + "Focus", new XElement(Tt + "AutoFocusModes", "AUTO"), new XElement(Tt + "AutoFocusModes", "MANUAL"))));
                case "GetMoveOptions":
                    return new XElement(Timg + "GetMoveOptionsResponse", new XElement(Timg + "MoveOptions",
                        new XElement(Tt + "Continuous", new XElement(Tt + "Speed", new XElement(Tt + "Min", -1), new XElement(Tt + "Max", 1)))));
                case "GetImagingSettings":
                    return new XElement(Timg + "GetImagingSettingsResponse", new XElement(Timg + "ImagingSettings",
                        new XElement(Tt + "Brightness", F(Brightness)), new XElement(Tt + "Focus", new XElement(Tt + "AutoFocusMode", FocusMode)),
                        new XElement(Tt + "Exposure", new XElement(Tt + "Mode", ExposureMode), new XElement(Tt + "Iris", F(Iris)))));
                case "SetImagingSettings":
                    var settings = request.Element(Timg + "ImagingSettings");
                    // Brightness and Iris are not checked against the ranges GetOptions lists, so
                    // an out-of-range value is stored rather than refused.
                    Brightness = (float?)settings.Element(Tt + "Brightness") ?? Brightness;
                    FocusMode = (string)settings.Element(Tt + "Focus")?.Element(Tt + "AutoFocusMode") ?? FocusMode;
                    ExposureMode = (string)settings.Element(Tt + "Exposure")?.Element(Tt + "Mode") ?? ExposureMode;
                    Iris = (float?)settings.Element(Tt + "Exposure")?.Element(Tt + "Iris") ?? Iris;
                    return new XElement(Timg + "SetImagingSettingsResponse");
                case "Move":
                    // Only FocusMoving changes, and no focus position is kept. An Absolute or
                    // Relative focus move just clears the flag.
                    FocusMoving = request.Element(Timg + "Focus")?.Element(Tt + "Continuous") != null;
                    return new XElement(Timg + "MoveResponse");
                case "Stop":
                    FocusMoving = false;
                    return new XElement(Timg + "StopResponse");
                default:
                    throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "Imaging operation " + op + " is not supported.");
            }
        }

        private Subscription FindSubscription(string path)
        {
            Subscription subscription;
            if (!m_subscriptions.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out subscription))
                throw new OnvifFault("Sender", "ter:InvalidArgVal", "wsrf-rw:ResourceUnknownFault", "No subscription at " + path);
            return subscription;
        }

        private void RaiseEventLocked(string topic, string sourceName, string sourceValue, string dataName, string dataValue)
        {
            foreach (var s in m_subscriptions.Values)
                s.Messages.Enqueue(Notification(topic, sourceName, sourceValue, dataName, dataValue));
        }

        private XElement Notification(string topic, string sourceName, string sourceValue, string dataName, string dataValue)
        {
            return new XElement(Wsnt + "NotificationMessage",
                new XElement(Wsnt + "Topic", new XAttribute("Dialect", "http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet"),
                    new XAttribute(XNamespace.Xmlns + "tns1", "http://www.onvif.org/ver10/topics"), topic),
                new XElement(Wsnt + "Message", new XElement(Tt + "Message", new XAttribute("UtcTime", XmlTime(DateTime.UtcNow + ClockOffset)),
                    new XAttribute("PropertyOperation", "Changed"),
                    new XElement(Tt + "Source", new XElement(Tt + "SimpleItem", new XAttribute("Name", sourceName), new XAttribute("Value", sourceValue))),
                    new XElement(Tt + "Data", new XElement(Tt + "SimpleItem", new XAttribute("Name", dataName), new XAttribute("Value", dataValue))))));
        }

        private static string F(float value) { return value.ToString(CultureInfo.InvariantCulture); }
        private static string XmlTime(DateTime utc) { return utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture); }

        /// <summary>A SOAP 1.2 fault: code Sender or Receiver, ONVIF subcodes, reason.</summary>
        public sealed class OnvifFault : Exception
        {
            private readonly string m_code, m_subcode, m_subsubcode;

            public OnvifFault(string code, string subcode, string subsubcode, string reason) : base(reason)
            {
                m_code = code;
                m_subcode = subcode;
                m_subsubcode = subsubcode;
            }

            public XElement ToXml()
            {
                XElement inner = m_subsubcode == null ? null : new XElement(S + "Subcode", new XElement(S + "Value", m_subsubcode));
                // The prefixes the codes use are declared on the fault itself: a reader that takes
                // the body alone (Mono's WCF) still resolves them.
                return new XElement(S + "Fault", new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "ter", Ter),
                    new XElement(S + "Code", new XElement(S + "Value", "s:" + m_code),
                        new XElement(S + "Subcode", new XElement(S + "Value", m_subcode), inner)),
                    new XElement(S + "Reason", new XElement(S + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), Message)));
            }
        }
    }
}
