// Stand-in for a Pelco VMS server and the cameras behind it (026 PelcoVMSUnitDriver with 027
// ZenlaTec): answers, over SOAP (1.1 or 1.2, as asked) on 127.0.0.1, UserAndRole (UserLogin/Logout),
// DeviceRegistry (GetDevices/GetPage, one camera a page), StreamDiscovery (StreamQuery),
// PositioningControl (GetVelocityLimits, SetVelocity, GetPosition), LensControl (Zoom, Focus, Iris,
// AutoFocus, AutoIris) and ScriptControl (Execute/Delete/Halt/EndScript); serves each camera's
// device description XML by HTTP GET; answers RTSP DESCRIBE on its second port with an H.264 SDP.
// HTTP Basic is checked on every request; all from a small state of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>Devices PelcoVmsServer PORT [RTSPPORT]: user admin/pelco; services at /control/NAME-1.</summary>
    public sealed class PelcoVmsServer : IDevice
    {
        public static readonly XNamespace Upnp = "urn:schemas-upnp-org:device-1-0";
        private const string ServiceNs = "urn:schemas-pelco-com:service:";

        private readonly HttpListener m_listener = new HttpListener();
        private TcpListener m_rtsp;
        private readonly object m_lock = new object();

        // ---- the server's state
        public string UserName = "admin";
        public string Password = "pelco";
        public readonly List<Camera> Cameras = new List<Camera>
        {
            new Camera { Uuid = "a1b2c3d4-0000-4000-8000-000000000026", Name = "Lobby PTZ", HasPtz = true },
            new Camera { Uuid = "a1b2c3d4-0000-4000-8000-000000000027", Name = "Gate", HasPtz = false },
        };
        public readonly List<int> Logins = new List<int>();
        public readonly List<string> Calls = new List<string>();
        public readonly List<string> Scripts = new List<string>();
        public float VelocityX, VelocityY, PositionX = 10, PositionY = 20, PositionZ = 1;
        public string LastLens = "";
        private int m_nextLoginId = 100;

        public sealed class Camera
        {
            public string Uuid, Name;
            public bool HasPtz;
        }

        public int Port { get; private set; }
        public int RtspPort { get; private set; }
        public string ServiceUri { get { return "http://127.0.0.1:" + Port; } }

        public void Start(IPAddress address, int[] ports)
        {
            Port = ports.Length > 0 && ports[0] != 0 ? ports[0] : FreePort(address);
            m_listener.Prefixes.Add("http://" + address + ":" + Port + "/");
            m_listener.Start();
            m_rtsp = new TcpListener(address, ports.Length > 1 ? ports[1] : 0);
            m_rtsp.Start();
            RtspPort = ((IPEndPoint)m_rtsp.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true, Name = "Pelco VMS stand-in" }.Start();
            new Thread(ServeRtsp) { IsBackground = true, Name = "Pelco VMS stand-in RTSP" }.Start();
        }

        private static int FreePort(IPAddress address)
        {
            var probe = new TcpListener(address, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            try { m_listener.Stop(); } catch (Exception) { }
            m_listener.Close();
            try { m_rtsp?.Stop(); } catch (Exception) { }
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
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var header = context.Request.Headers["Authorization"] ?? "";
                if (!header.StartsWith("Basic ") || Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())) != UserName + ":" + Password)
                {
                    Write(response, 401, "text/plain", "Unauthorized", "WWW-Authenticate", "Basic realm=\"PelcoVMS\"");
                    return;
                }
                var path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "GET" && path.StartsWith("/device/"))
                {
                    var camera = Cameras.FirstOrDefault(c => path == "/device/" + c.Uuid + ".xml");
                    lock (m_lock) Calls.Add("GET " + path);
                    if (camera == null) Write(response, 404, "text/plain", "Not found");
                    else Write(response, 200, "text/xml", DeviceXml(camera).ToString());
                    return;
                }
                var envelope = XDocument.Parse(body).Root;
                XNamespace soap = envelope.Name.Namespace;
                var operation = envelope.Element(soap + "Body").Elements().First();
                XElement reply;
                lock (m_lock)
                {
                    Calls.Add(operation.Name.LocalName);
                    reply = Operation(path, operation, soap);
                    Console.WriteLine("PelcoVmsServer: " + path + " " + operation.Name.LocalName + " -> " + reply.Name.LocalName);
                }
                var answer = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap), new XElement(soap + "Body", reply));
                var soap12 = soap.NamespaceName == "http://www.w3.org/2003/05/soap-envelope";
                Write(response, reply.Name.LocalName == "Fault" ? 500 : 200, soap12 ? "application/soap+xml; charset=utf-8" : "text/xml; charset=utf-8",
                    answer.ToString(SaveOptions.DisableFormatting));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PelcoVmsServer: " + e.Message);
                try { response.StatusCode = 500; response.Close(); } catch (Exception) { }
            }
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string text, string headerName = null, string headerValue = null)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            if (headerName != null) response.AddHeader(headerName, headerValue);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static string Value(XElement element, string localName)
        {
            return (string)element.Descendants().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private XElement Operation(string path, XElement request, XNamespace soap)
        {
            XNamespace ns = request.Name.Namespace;
            var name = request.Name.LocalName;
            var service = path.StartsWith("/control/") ? path.Substring(9).Split('/').Last().Split('-')[0] : "";
            if (ns.NamespaceName != ServiceNs + service + ":1")
                return Fault(soap, "Unknown service " + path + " for " + ns.NamespaceName);
            XElement Reply(params object[] content) => new XElement(ns + (name + "Response"), content);
            switch (name)
            {
                case "UserLogin":
                    if (Value(request, "name") != UserName || Value(request, "data") != Convert.ToBase64String(Encoding.UTF8.GetBytes(Password)))
                        return Fault(soap, "Invalid user name or password");
                    Logins.Add(m_nextLoginId);
                    return Reply(new XElement(ns + "loginId", m_nextLoginId++));
                case "UserLogout":
                    Logins.Remove((int?)request.Elements().FirstOrDefault(e => e.Name.LocalName == "loginId") ?? -1);
                    return Reply();
                case "GetDevices":
                    return Reply(Page(0));
                case "GetPage":
                    int next;
                    return int.TryParse(Value(request, "next"), out next) && next < Cameras.Count ? Reply(Page(next)) : Fault(soap, "No such page");
                case "StreamQuery":
                    return Reply(new XElement(ns + "connectionList",
                        new XElement("item", new XElement("address", "rtsp://127.0.0.1:" + RtspPort + "/stream1"))));
                case "GetVelocityLimits":
                    return Reply(new XElement(ns + "velocityLimits", new XElement("rotation",
                        new XElement("xMin", -100), new XElement("xMax", 100), new XElement("yMin", -50), new XElement("yMax", 50))));
                case "SetVelocity":
                    VelocityX = float.Parse(Value(request, "x") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
                    VelocityY = float.Parse(Value(request, "y") ?? "0", System.Globalization.CultureInfo.InvariantCulture);
                    return Reply();
                // The position only ever holds the values its fields are given, because
                // SetVelocity stores the speeds without moving it, unlike a pan-tilt camera, which
                // turns while a velocity is set.
                case "GetPosition":
                    return Reply(new XElement(ns + "position", new XElement("rotation",
                        new XElement("x", PositionX), new XElement("y", PositionY), new XElement("z", PositionZ))));
                case "Zoom": case "Focus": case "Iris": case "AutoFocus": case "AutoIris":
                    LastLens = name + " " + string.Concat(request.Elements().Select(e => e.Value));
                    return Reply();
                case "ExecuteScript": case "DeleteScript": case "HaltScript": case "EndScript":
                    Scripts.Add(name + " " + Value(request, "scriptId"));
                    return Reply();
            }
            return Fault(soap, "Unknown operation " + name);
        }

        /// <summary>Page n of the device list: camera n, and the number of the next page while there is one.</summary>
        private XElement Page(int n)
        {
            XNamespace ns = ServiceNs + "DeviceRegistry:1";
            var camera = Cameras[n];
            var page = new XElement(ns + "page", new XElement("item",
                new XElement("UDN", "uuid:" + camera.Uuid), new XElement("friendlyName", camera.Name),
                new XElement("descUrl", "/device/" + camera.Uuid + ".xml"),
                new XElement("serviceIds", Services(camera).Select(s => new XElement("serviceId", "urn:pelco-com:serviceId:" + s + "-1")))));
            if (n + 1 < Cameras.Count)
                page.Add(new XElement("pageResp", new XElement("queryId", "q1"), new XElement("next", n + 1)));
            return page;
        }

        private static IEnumerable<string> Services(Camera camera)
        {
            var services = new List<string> { "StreamDiscovery", "VideoOutput" };
            if (camera.HasPtz) services.AddRange(new[] { "PositioningControl", "LensControl", "ScriptControl" });
            return services;
        }

        private XElement DeviceXml(Camera camera)
        {
            return new XElement(Upnp + "root",
                new XElement(Upnp + "device",
                    new XElement(Upnp + "deviceType", "urn:schemas-pelco-com:device:Camera:1"),
                    new XElement(Upnp + "friendlyName", camera.Name),
                    new XElement(Upnp + "UDN", "uuid:" + camera.Uuid),
                    new XElement(Upnp + "serviceList", Services(camera).Select(s => new XElement(Upnp + "service",
                        new XElement(Upnp + "serviceType", ServiceNs + s + ":1"),
                        new XElement(Upnp + "serviceId", "urn:pelco-com:serviceId:" + s + "-1"),
                        new XElement(Upnp + "controlURL", "/control/" + camera.Uuid + "/" + s + "-1"))))));
        }

        private static XElement Fault(XNamespace soap, string reason)
        {
            if (soap.NamespaceName == "http://www.w3.org/2003/05/soap-envelope")
                return new XElement(soap + "Fault",
                    new XElement(soap + "Code", new XElement(soap + "Value", "s:Sender")),
                    new XElement(soap + "Reason", new XElement(soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)));
            return new XElement(soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", reason));
        }

        private void ServeRtsp()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_rtsp.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    using (client)
                    {
                        try
                        {
                            var stream = client.GetStream();
                            var buffer = new byte[4096];
                            var request = "";
                            while (!request.Contains("\r\n\r\n"))
                            {
                                var read = stream.Read(buffer, 0, buffer.Length);
                                if (read <= 0) return;
                                request += Encoding.ASCII.GetString(buffer, 0, read);
                            }
                            // Every request whose headers end gets this same reply, whatever its
                            // method, so OPTIONS, SETUP or PLAY are also answered with an SDP
                            // description, and the connection is closed after that one reply; an
                            // RTSP server answers each method in its own way and keeps the
                            // connection for the session.
                            lock (m_lock) Calls.Add("RTSP " + request.Split(' ')[0]);
                            var sdp = "v=0\r\no=- 0 0 IN IP4 127.0.0.1\r\ns=Pelco\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n";
                            // CSeq is always 1 here, whereas in RTSP a reply carries the CSeq of
                            // the request it answers.
                            var answer = "RTSP/1.0 200 OK\r\nCSeq: 1\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp;
                            var bytes = Encoding.ASCII.GetBytes(answer);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                        catch (Exception) { }
                    }
                });
            }
        }
    }
}
