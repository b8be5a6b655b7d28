// Stands in for a Honeywell video encoder's control port (driver 034_HoneywellUnitDriver): not the
// vendor's firmware, only the XML-over-RTSP-SET_PARAMETER exchanges the driver's jobs make, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>
    /// Devices HoneywellEncoder PORT: each connection carries one SET_PARAMETER from the driver whose
    /// body is an XML message. &lt;GetX/&gt; (X = DeviceSettings, StreamerCapabilities,
    /// LocalDeviceConfiguration, CodecParams) is answered with 200 OK and then a SET_PARAMETER of the
    /// unit's own carrying &lt;X&gt; from its state, which the driver acknowledges; a whole
    /// &lt;CodecParams&gt; or &lt;LocalDeviceConfiguration&gt; replaces that state and is answered
    /// with 200 OK, or 400 when a value is out of what the unit takes (ValidStream, ValidZone). &lt;SubscribeAnalyticsEvent/&gt;
    /// is answered with 200 OK and keeps the connection: it gets the motion state of each enabled zone
    /// (zone 1 is enabled at start), then each <see cref="RaiseMotion"/>, as &lt;AnalyticsEvent&gt;s. Anything else gets 400 Bad Request.
    /// </summary>
    public sealed class HoneywellEncoder : IDevice
    {
        private readonly object m_lock = new object();
        private readonly List<string> m_requests = new List<string>();
        private readonly List<Subscriber> m_subscribers = new List<Subscriber>();
        private TcpListener m_listener;
        private int m_cseq = 1000;

        public string MacAddress { get; set; } = "00:40:84:00:00:34";
        public string FirmwareVersion { get; set; } = "2.1.0.34";
        public string VideoStandard { get; set; } = "PAL";

        /// <summary>The streams' settings, one Presentation per stream, as the unit last took them.</summary>
        public XElement CodecParams { get; private set; } = new XElement("CodecParams",
            new XElement("VideoStandard", "PAL"),
            new XElement("PresentationList",
                Presentation(1280, 720, 25, "CBR", 4000000, -1, 30, "Q3"),
                Presentation(640, 480, 15, "VBR", -1, 1000000, 30, "Q3")));

        /// <summary>The motion zones (MDLIST), as the unit last took them.</summary>
        public XElement LocalDeviceConfiguration { get; private set; } = new XElement("LocalDeviceConfiguration",
            new XElement("MDLIST", Enumerable.Range(0, 4).Select(i => new XElement("MD",
                new XElement("MDEN", i == 0 ? 1 : 0), new XElement("MDX", 1 + 25 * i), new XElement("MDY", 1),
                new XElement("MDW", 24), new XElement("MDH", 99), new XElement("MDSEN", 50)))));

        /// <summary>Motion now in each zone (1..4 at 0..3).</summary>
        private readonly bool[] m_motion = new bool[4];

        /// <summary>The port the encoder listens on (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>The root element of every message body received, in order.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        /// <summary>Event connections open now.</summary>
        public int Subscribers
        {
            get { lock (m_lock) { return m_subscribers.Count; } }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "HoneywellEncoder" }.Start();
        }

        public void Dispose()
        {
            m_listener?.Stop();
            lock (m_lock)
            {
                foreach (var subscriber in m_subscribers)
                {
                    subscriber.Client.Close();
                }
                m_subscribers.Clear();
            }
        }

        /// <summary>Sets motion on or off in a zone (1..4) and sends it to every event connection.</summary>
        public void RaiseMotion(int zone, bool on)
        {
            Subscriber[] subscribers;
            lock (m_lock)
            {
                m_motion[zone - 1] = on;
                subscribers = m_subscribers.ToArray();
            }
            Send(subscribers, zone, on);
        }

        private static string MotionEvent(int zone, bool on)
        {
            return new XElement("AnalyticsEvent", new XElement("algorithmName", "MD" + zone), new XElement("description", on ? 1 : 0)).ToString(SaveOptions.DisableFormatting);
        }

        private void Send(Subscriber[] subscribers, int zone, bool on)
        {
            var body = MotionEvent(zone, on);
            foreach (var subscriber in subscribers)
            {
                try
                {
                    lock (subscriber)
                    {
                        SendRequest(subscriber.Client.GetStream(), body);
                    }
                }
                catch (Exception)
                {
                    Drop(subscriber);
                }
            }
        }

        private static XElement Presentation(int width, int height, int fps, string mode, int videoBitRate, int maxBitRate, int gop, string quality)
        {
            return new XElement("Presentation", new XElement("VideoStream",
                new XElement("Resolution", new XElement("width", width), new XElement("height", height)),
                new XElement("FPS", fps),
                new XElement("bitRate", new XElement("BitRateMode", mode), new XElement("VideoBitRate", videoBitRate), new XElement("MaxBitRate", maxBitRate)),
                new XElement("GOP", new XElement("MaxGOP", gop)),
                new XElement("CompressionRatio", quality)));
        }

        private XElement StreamerCapabilities()
        {
            return new XElement("StreamerCapabilities",
                new XElement("DevfirmwareVer", FirmwareVersion),
                new XElement("ResolutionList",
                    new[] { "1280x720", "704x576", "640x480", "352x288" }.Select(r => new XElement("Resolution",
                        new XElement("width", r.Split('x')[0]), new XElement("height", r.Split('x')[1])))),
                new XElement("bitRate", new XElement("MinBitRate", 64000), new XElement("MaxBitRate", 8000000)),
                new XElement("GOP", new XElement("MinGOP", 1), new XElement("MaxGOP", 60)),
                new XElement("CompQualityList", new[] { "Q1", "Q2", "Q3", "Q4", "Q5" }.Select(q => new XElement("CompQuality", q))));
        }

        /// <summary>
        /// A stream's settings as the unit takes them: 1..25 (PAL) or 1..30 frames/s, at most 15 on the
        /// second stream from 640 wide, and only the bitrate of its mode set (the other one -1).
        /// </summary>
        private bool ValidStream(XElement videoStream, int index)
        {
            try
            {
                var fps = (int)videoStream.Element("FPS");
                var width = (int)videoStream.Element("Resolution").Element("width");
                var bitRate = videoStream.Element("bitRate");
                var vbr = string.Equals((string)bitRate.Element("BitRateMode"), "VBR", StringComparison.OrdinalIgnoreCase);
                var maxFps = string.Equals(VideoStandard, "PAL", StringComparison.OrdinalIgnoreCase) ? 25 : 30;
                return fps >= 1 && fps <= maxFps && !(index == 1 && width >= 640 && fps > 15)
                    && ((int)bitRate.Element(vbr ? "VideoBitRate" : "MaxBitRate") == -1) && ((int)bitRate.Element(vbr ? "MaxBitRate" : "VideoBitRate") > 0);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>A zone as the unit takes it: position 1..100, size 1..99, sensitivity 20, 50 or 80.</summary>
        private static bool ValidZone(XElement md)
        {
            try
            {
                Func<string, int> value = name => (int)md.Element(name);
                return value("MDX") >= 1 && value("MDX") <= 100 && value("MDY") >= 1 && value("MDY") <= 100
                    && value("MDW") >= 1 && value("MDW") <= 99 && value("MDH") >= 1 && value("MDH") <= 99
                    && new[] { 20, 50, 80 }.Contains(value("MDSEN")) && (value("MDEN") == 0 || value("MDEN") == 1);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            var keep = false;
            try
            {
                var stream = client.GetStream();
                var request = ReadMessage(stream);
                if (request == null)
                {
                    return;
                }
                var cseq = Regex.Match(request.Item1, "CSeq: ([0-9]+)").Groups[1].Value;
                XElement body = null;
                try
                {
                    body = XElement.Parse(request.Item2.TrimEnd('\0', '\r', '\n'));
                }
                catch (Exception)
                {
                }
                var name = body == null ? string.Empty : body.Name.LocalName;
                lock (m_lock) { m_requests.Add(name); }

                XElement answer = null;
                var ok = true;
                lock (m_lock)
                {
                    switch (name)
                    {
                        case "GetDeviceSettings":
                            answer = new XElement("DeviceSettings", new XElement("MACAddress", MacAddress));
                            break;
                        case "GetStreamerCapabilities":
                            answer = StreamerCapabilities();
                            break;
                        case "GetLocalDeviceConfiguration":
                            answer = new XElement(LocalDeviceConfiguration);
                            break;
                        case "GetCodecParams":
                            answer = new XElement(CodecParams);
                            answer.SetElementValue("VideoStandard", VideoStandard);
                            break;
                        case "CodecParams":
                            ok = body.Element("PresentationList")?.Elements("Presentation").Count() == CodecParams.Element("PresentationList").Elements("Presentation").Count()
                                && body.Element("PresentationList").Elements("Presentation").Select((p, i) => ValidStream(p.Element("VideoStream"), i)).All(v => v);
                            if (ok)
                            {
                                CodecParams = body;
                            }
                            break;
                        case "LocalDeviceConfiguration":
                            ok = body.Element("MDLIST")?.Elements("MD").Count() == LocalDeviceConfiguration.Element("MDLIST").Elements("MD").Count()
                                && body.Element("MDLIST").Elements("MD").All(ValidZone);
                            if (ok)
                            {
                                LocalDeviceConfiguration = body;
                            }
                            break;
                        case "SubscribeAnalyticsEvent":
                            break;
                        default:
                            ok = false;
                            break;
                    }
                }

                Write(stream, ok ? "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\n\r\n" : "RTSP/1.0 400 Bad Request\r\nCSeq: " + cseq + "\r\n\r\n");
                if (ok && answer != null)
                {
                    SendRequest(stream, answer.ToString(SaveOptions.DisableFormatting));
                }
                if (ok && name == "SubscribeAnalyticsEvent")
                {
                    // A new event connection first gets the motion state of each enabled zone.
                    var subscriber = new Subscriber(client);
                    List<Tuple<int, bool>> states;
                    lock (m_lock)
                    {
                        states = LocalDeviceConfiguration.Element("MDLIST").Elements("MD").Select((md, i) => Tuple.Create(i + 1, (string)md.Element("MDEN") == "1"))
                            .Where(z => z.Item2 && z.Item1 <= m_motion.Length).Select(z => Tuple.Create(z.Item1, m_motion[z.Item1 - 1])).ToList();
                        m_subscribers.Add(subscriber);
                    }
                    keep = true;
                    foreach (var state in states)
                    {
                        Send(new[] { subscriber }, state.Item1, state.Item2);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (!keep)
                {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Sends a request of the unit's own with the body, then reads the driver's acknowledgement.
        /// </summary>
        private void SendRequest(NetworkStream stream, string body)
        {
            var cseq = Interlocked.Increment(ref m_cseq);
            Write(stream, "SET_PARAMETER rtsp://127.0.0.1 RTSP/1.0\r\nCSeq: " + cseq + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + (body.Length + 1) + "\r\n\r\n" + body + "\0");
            ReadMessage(stream);
        }

        private static void Write(NetworkStream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Header and body (by Content-Length) of one message, or null when the peer closes.</summary>
        private static Tuple<string, string> ReadMessage(NetworkStream stream)
        {
            var data = new StringBuilder();
            var buffer = new byte[1];
            while (!data.ToString().EndsWith("\r\n\r\n"))
            {
                if (stream.Read(buffer, 0, 1) <= 0)
                {
                    return null;
                }
                // The line breaks the driver writes after a request's body come before the next message.
                if (data.Length > 0 || (buffer[0] != '\r' && buffer[0] != '\n'))
                {
                    data.Append((char)buffer[0]);
                }
            }
            var header = data.ToString();
            var length = Regex.Match(header, "Content-Length: ([0-9]+)");
            var body = new byte[length.Success ? int.Parse(length.Groups[1].Value) : 0];
            var read = 0;
            while (read < body.Length)
            {
                var n = stream.Read(body, read, body.Length - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return Tuple.Create(header, Encoding.ASCII.GetString(body));
        }

        private void Drop(Subscriber subscriber)
        {
            lock (m_lock) { m_subscribers.Remove(subscriber); }
            subscriber.Client.Close();
        }

        private sealed class Subscriber
        {
            public Subscriber(TcpClient client)
            {
                Client = client;
            }

            public TcpClient Client { get; private set; }
        }
    }
}
