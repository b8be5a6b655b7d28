// Stand-in for a Normetor camera (driver 001 NordaDex): the ONVIF camera stand-in (OnvifDevice, by
// composition) plus the vendor's media extensions (Normetor* video encoder operations, CreateProfile
// with a profile extension, vendor encoder configurations linked into profile extensions) and its
// JPEG 2000 source on TCP 8888, which, once sent a "J2Kxx" stream code, sends a few frames in the
// vendor's framing: a 32-byte header ("3r1(", id 0 0 0 1 for JPEG 2000, the payload size big-endian
// at offset 8), then a JPEG 2000 codestream.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>
    /// Devices NormetorCamera PORT: the ONVIF services on PORT, the JPEG 2000 source on 8888 (the port
    /// the driver fixes). One vendor encoder configuration (j2kenc0) is linked to the JPEG 2000 profile.
    /// </summary>
    public sealed class NormetorCamera : IDevice
    {
        public const int StreamPort = 8888;
        public const string J2kProfile = "OmniV4I1jpeg2000S1";
        private static readonly XNamespace Trt = OnvifDevice.Trt, Tt = OnvifDevice.Tt;

        public readonly OnvifDevice Onvif = new OnvifDevice { Manufacturer = "Normetor", Model = "NX-J2K", Imaging = true };
        // The vendor encoder configuration and the profiles it is linked to.
        public string EncoderToken = "j2kenc0";
        public int Width = 1920, Height = 1080, Quality = 80;
        public readonly Dictionary<string, string> Links = new Dictionary<string, string> { { J2kProfile, "j2kenc0" } };
        // The frame period (microseconds) each profile was created with, from its vendor extension.
        public readonly Dictionary<string, int> Periods = new Dictionary<string, int>();
        // The stream codes the source was sent, and the number of frames it sends each.
        public readonly List<string> StreamCodes = new List<string>();
        public int Frames = 3;
        private TcpListener m_streamListener;

        public NormetorCamera()
        {
            Onvif.Profiles.Add(new OnvifDevice.Profile { Token = J2kProfile, Name = J2kProfile, EncoderToken = "none" });
            Onvif.VendorMediaOperation = MediaOperation;
            Onvif.VendorProfile = (profile, xml) =>
            {
                string encoder;
                if (!Links.TryGetValue(profile.Token, out encoder))
                    return;
                xml.Element(Tt + "VideoEncoderConfiguration")?.Remove();
                // The vendor writes its configuration with the "onv" prefix (which the driver matches by name).
int period;
                xml.Add(new XElement(Tt + "Extension", new XElement(Tt + "Extension",
                    EncoderXml(Tt + "NormetorVideoEncoderConfiguration", new XAttribute(XNamespace.Xmlns + "onv", Tt)),
                    Periods.TryGetValue(profile.Token, out period) ? new XElement(Tt + "PeriodTime", new XAttribute(XNamespace.Xmlns + "onv", Tt), period) : null)));
            };
        }

        public void SetCredentials(string user, string password)
        {
            Onvif.SetCredentials(user, password);
        }

        public void Start(IPAddress address, int[] ports)
        {
            Onvif.Start(address, ports);
            m_streamListener = new TcpListener(address, StreamPort);
            m_streamListener.Start();
            new Thread(ServeStreams) { IsBackground = true, Name = "normetor j2k" }.Start();
        }

        public void Dispose()
        {
            Onvif.Dispose();
            m_streamListener?.Stop();
        }

        private XElement MediaOperation(string op, XElement request)
        {
            switch (op)
            {
                case "NormetorGetVideoEncoderConfigurationOptions":
                    Func<string, int, int, XElement> range = (n, min, max) => new XElement(Tt + n, new XElement(Tt + "Min", min), new XElement(Tt + "Max", max));
                    return new XElement(Trt + "NormetorGetVideoEncoderConfigurationOptionsResponse", new XElement(Trt + "Options",
                        range("QualityRange", 0, 100), new XElement(Tt + "JPEG2000",
                            Resolution(Tt + "ResolutionsAvailable", 1920, 1080), Resolution(Tt + "ResolutionsAvailable", 960, 540),
                            range("FrameRateRange", 1, 30),
                            new XElement(Tt + "ScaleRange", range("XRange", 0, 1), range("YRange", 0, 1)),
                            new XElement(Tt + "TranslateRange", range("XRange", 0, 1919), range("YRange", 0, 1079)))));
                case "NormetorGetVideoEncoderConfigurations":
                    return new XElement(Trt + "NormetorGetVideoEncoderConfigurationsResponse", EncoderXml(Trt + "Configurations"));
                case "NormetorGetVideoEncoderConfiguration":
                    CheckToken((string)request.Element(Trt + "ConfigurationToken"));
                    return new XElement(Trt + "NormetorGetVideoEncoderConfigurationResponse", EncoderXml(Trt + "Configuration"));
                case "NormetorSetVideoEncoderConfiguration":
                    var configuration = request.Element(Trt + "Configuration");
                    CheckToken((string)configuration.Attribute("token"));
                    Width = (int)configuration.Element(Tt + "Resolution").Element(Tt + "Width");
                    Height = (int)configuration.Element(Tt + "Resolution").Element(Tt + "Height");
                    Quality = (int)(float)configuration.Element(Tt + "Quality");
                    return new XElement(Trt + "NormetorSetVideoEncoderConfigurationResponse");
                case "NormetorGetGuaranteedNumberOfVideoEncoderInstances":
                    return new XElement(Trt + "NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse",
                        new XElement(Trt + "TotalNumber", 2), new XElement(Trt + "JPEG2000", 2));
                case "GetVideoEncoderConfigurations":
                    return new XElement(Trt + "GetVideoEncoderConfigurationsResponse",
                        Onvif.Profiles.Where(p => !Links.ContainsKey(p.Token)).Select(p => OnvifDevice.EncoderXml(Trt + "Configurations", p)));
                case "AddVideoEncoderConfiguration":
                    // The vendor configuration goes into the profile's extension; a standard one
                    // becomes the profile's encoder.
                    var linked = Onvif.Profiles.FirstOrDefault(p => p.Token == (string)request.Element(Trt + "ProfileToken"));
                    var encoder = (string)request.Element(Trt + "ConfigurationToken");
                    if (linked == null)
                        throw new OnvifDevice.OnvifFault("Sender", "ter:InvalidArgVal", "ter:NoProfile", "No profile " + (string)request.Element(Trt + "ProfileToken"));
                    if (encoder == EncoderToken)
                        Links[linked.Token] = EncoderToken;
                    else
                        linked.EncoderToken = encoder;
                    return new XElement(Trt + "AddVideoEncoderConfigurationResponse");
                case "AddVideoSourceConfiguration":
                case "AddPTZConfiguration":
                    // Every profile has the one video source and PTZ configuration already.
                    return new XElement(Trt + (op + "Response"));
                case "CreateProfile":
                    var period = (int?)request.Element(Trt + "Extension")?.Element(Tt + "PeriodTime");
                    if (period != null)
                        Periods[(string)request.Element(Trt + "Token")] = period.Value;
                    return null;
                case "DeleteProfile":
                    // Deleting a profile that is not there is taken as done (the driver deletes its
                    // probe profile before creating it).
                    var deleted = (string)request.Element(Trt + "ProfileToken");
                    Links.Remove(deleted);
                    return Onvif.Profiles.Any(p => p.Token == deleted) ? null : new XElement(Trt + "DeleteProfileResponse");
                default:
                    return null;
            }
        }

        private void CheckToken(string token)
        {
            if (token != EncoderToken)
                throw new OnvifDevice.OnvifFault("Sender", "ter:InvalidArgVal", "ter:NoConfig", "No encoder configuration " + token);
        }

        private XElement EncoderXml(XName name, params object[] attributes)
        {
            Func<string, int, int, XElement> vector = (n, x, y) => new XElement(Tt + n, new XAttribute("x", x), new XAttribute("y", y));
            return new XElement(name, attributes, new XAttribute("token", EncoderToken), new XElement(Tt + "Name", "J2K"), new XElement(Tt + "UseCount", Links.Count),
                new XElement(Tt + "Encoding", "JPEG2000"), Resolution(Tt + "Resolution", Width, Height), new XElement(Tt + "Quality", Quality),
                new XElement(Tt + "JPEG2000EncoderSettings", vector("Scale", 1, 1), vector("Translate", 0, 0), new XElement(Tt + "DropOfFramesAllowed", "false")));
        }

        private static XElement Resolution(XName name, int width, int height)
        {
            return new XElement(name, new XElement(Tt + "Width", width), new XElement(Tt + "Height", height));
        }

        private void ServeStreams()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_streamListener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Stream(client));
            }
        }

        private void Stream(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var code = new byte[5];
                    for (int read = 0; read < code.Length; )
                    {
                        int n = stream.Read(code, read, code.Length - read);
                        if (n <= 0)
                            return;
                        read += n;
                    }
                    lock (StreamCodes)
                        StreamCodes.Add(Encoding.ASCII.GetString(code));
                    for (int i = 0; i < Frames; i++)
                    {
                        // A JPEG 2000 codestream: SOC, SIZ, a tile (SOT), some data, EOC.
                        var payload = new byte[] { 0xFF, 0x4F, 0xFF, 0x51, 0, 0, 0xFF, 0x90 }.Concat(Enumerable.Repeat((byte)i, 600)).Concat(new byte[] { 0xFF, 0xD9 }).ToArray();
                        var header = new byte[32];
                        Encoding.ASCII.GetBytes("3r1(").CopyTo(header, 0);
                        header[7] = 1;
                        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(payload.Length)).CopyTo(header, 8);
                        stream.Write(header, 0, header.Length);
                        stream.Write(payload, 0, payload.Length);
                        Thread.Sleep(40);
                    }
                    // The connection stays open until the driver closes it.
                    stream.Read(new byte[1], 0, 1);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
