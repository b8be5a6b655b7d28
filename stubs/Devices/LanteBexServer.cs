// Stands in for a Syravex Nextiva VMS server (driver 029_LanteBex): its NextivaWS SOAP 1.1 web
// service (RSA key, encrypted login, session key header, keep-alive, camera list and status, live
// media query, PTZ operations) and the RTSP DESCRIBE of the live URIs it hands out. Not the vendor's
// server: a small camera table of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>
    /// Devices LanteBexServer SOAPPORT [RTSPPORT]: the service answers at http://ADDRESS:SOAPPORT/
    /// (any path); user "admin", password "nextiva".
    /// </summary>
    public sealed class LanteBexServer : IDevice
    {
        public const string Ns = "http://schemas.syravex.com/2010/04/12/NextivaWS/";
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public sealed class Camera
        {
            public string ResourceID;
            public string Name;
            public bool IsPtz;
            public bool Online;
            public string Codec; // as the SDP names it: H264 or MP4V-ES
            public string Signal = "ColorVideoSignal"; // the video signal state of an online camera
        }

        private readonly RSACryptoServiceProvider m_rsa = new RSACryptoServiceProvider(1024);
        private readonly List<string> m_calls = new List<string>();
        private HttpListener m_http;
        private TcpListener m_rtsp;
        private string m_address;
        private string m_session;

        public LanteBexServer()
        {
            SiteResourceID = "7d3f1c52-1a2b-4c3d-8e9f-0a1b2c3d4e5f";
            UserName = "admin";
            Password = "nextiva";
            Cameras = new List<Camera>
            {
                new Camera { ResourceID = "101", Name = "Lobby", IsPtz = true, Online = true, Codec = "H264" },
                new Camera { ResourceID = "102", Name = "Parking", IsPtz = false, Online = true, Codec = "MP4V-ES" },
                new Camera { ResourceID = "103", Name = "Garage", IsPtz = false, Online = false, Codec = "H264" },
            };
        }

        public string SiteResourceID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public List<Camera> Cameras { get; private set; }
        public int Port { get; private set; }
        public int RtspPort { get; private set; }
        public bool PtzLocked { get; private set; }

        /// <summary>Each operation called, as "Name" or "Name arg,arg" (the session-bound ones).</summary>
        public string[] Calls { get { lock (m_calls) { return m_calls.ToArray(); } } }

        public void Start(IPAddress address, int[] ports)
        {
            m_address = address.ToString();
            m_rtsp = new TcpListener(address, ports.Length > 1 ? ports[1] : 0);
            m_rtsp.Start();
            RtspPort = ((IPEndPoint)m_rtsp.LocalEndpoint).Port;
            Port = ports.Length > 0 && ports[0] != 0 ? ports[0] : FreePort(address);
            m_http = new HttpListener();
            m_http.Prefixes.Add(string.Format("http://{0}:{1}/", address, Port));
            m_http.Start();
            new Thread(ServeSoap) { IsBackground = true, Name = "LanteBexServer:" + Port }.Start();
            new Thread(ServeRtsp) { IsBackground = true, Name = "LanteBexServer RTSP:" + RtspPort }.Start();
        }

        private static int FreePort(IPAddress address)
        {
            var probe = new TcpListener(address, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void ServeSoap()
        {
            while (m_http.IsListening)
            {
                HttpListenerContext context;
                try { context = m_http.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                request = XDocument.Parse(reader.ReadToEnd());
            }
            var body = request.Root.Element(XName.Get("Body", Soap)).Elements().First();
            var header = request.Root.Element(XName.Get("Header", Soap));
            var sessionKey = header == null ? null : (string)header.Elements(XName.Get("SessionKey", Ns)).FirstOrDefault();
            var op = body.Name.LocalName;

            string result = null; // inner XML of <OpResult>, null for a void operation
            if (op == "GetEncryptionKey")
            {
                var key = m_rsa.ExportParameters(false);
                Record(op);
                result = "<a:Exponent>" + Convert.ToBase64String(key.Exponent) + "</a:Exponent><a:Modulus>" + Convert.ToBase64String(key.Modulus) + "</a:Modulus>";
            }
            else if (op == "Login")
            {
                Record(op);
                if (Decrypt(Arg(body, "username")) != UserName || Decrypt(Arg(body, "password")) != Password)
                {
                    Fault(context, "AuthenticationFailed", "Invalid username or password");
                    return;
                }
                m_session = Guid.NewGuid().ToString();
                result = "<a:SessionID>" + m_session + "</a:SessionID>";
            }
            else if ((op == "Logout" || op == "SessionKeepAlive") && sessionKey == null)
            {
                Record(op + " (no session)"); // nothing to log out of or keep alive
                result = op == "Logout" ? null : "60";
            }
            else if (m_session == null || sessionKey != m_session)
            {
                Record(op + " (no session)");
                Fault(context, "WebSessionIsInvalidOrNotFound", "No valid session key");
                return;
            }
            else
            {
                var camera = FindCamera(body);
                Record(op + Args(body));
                switch (op)
                {
                    case "Logout":
                        m_session = null;
                        break;
                    case "SessionKeepAlive":
                    case "SessionGetTimeToLive":
                        result = "60";
                        break;
                    case "GetCameraBasicInfo":
                        lock (Cameras)
                        {
                            result = string.Concat(Cameras.Select(c => "<a:CameraBasicInfo><a:ResourceID>" + c.ResourceID + "</a:ResourceID><a:IsPtz>" + (c.IsPtz ? "true" : "false") +
                                "</a:IsPtz><a:Name>" + c.Name + "</a:Name><a:SiteResourceID>" + SiteResourceID + "</a:SiteResourceID></a:CameraBasicInfo>"));
                        }
                        break;
                    case "GetCameraStatus":
                        result = camera == null ? string.Empty : "<a:CameraStatus><a:ResourceID>" + camera.ResourceID + "</a:ResourceID><a:IsOnline>" + (camera.Online ? "true" : "false") +
                            "</a:IsOnline><a:VideoSignalState>" + (camera.Online ? camera.Signal : "NoVideoSignal") + "</a:VideoSignalState></a:CameraStatus>";
                        break;
                    case "LiveMediaQuery":
                        result = camera == null ? string.Empty : "<b:string xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">" + LiveUri(camera) + "</b:string>";
                        break;
                    case "PtzGetCapabilities":
                        result = camera != null && camera.IsPtz
                            ? "PanWithSpeed TiltWithSpeed ZoomWithSpeed FocusWithSpeed IrisWithSpeed GoToPreset SetPreset ClearPreset GetNbOfSupportedPresets RecordPattern RunPattern ClearPattern GetNbOfSupportedPatterns SetAuxiliary ClearAuxiliary GetNbOfSupportedAuxiliaries SetCameraToHomePosition"
                            : "None";
                        break;
                    case "PtzGetNumberOfSupportedPreset":
                        result = "64";
                        break;
                    case "PtzGetNumberOfSupportedPattern":
                        result = "4";
                        break;
                    case "PtzGetNumberOfSupportedAuxiliaries":
                        result = "8";
                        break;
                    case "PtzIsLocked":
                        result = PtzLocked ? "true" : "false";
                        break;
                    case "PtzLock":
                        PtzLocked = true;
                        break;
                    case "PtzUnlock":
                        PtzLocked = false;
                        break;
                    case "PtzCreateAndSavePresetInfo":
                        result = "<a:Number>" + Arg(body, "nNumber") + "</a:Number>";
                        break;
                }
            }

            var resultXml = result == null ? string.Empty
                : "<" + op + "Result xmlns:a=\"" + Ns + "\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" + result + "</" + op + "Result>";
            Reply(context, 200, "<" + op + "Response xmlns=\"" + Ns + "\">" + resultXml + "</" + op + "Response>");
        }

        private Camera FindCamera(XElement body)
        {
            var id = body.Descendants(XName.Get("ResourceID", Ns)).Select(e => e.Value).FirstOrDefault();
            lock (Cameras)
            {
                return Cameras.FirstOrDefault(c => c.ResourceID == id);
            }
        }

        public string LiveUri(Camera camera)
        {
            return string.Format("rtsp://{0}:{1}/live/{2}", m_address, RtspPort, camera.ResourceID);
        }

        private static string Arg(XElement body, string name)
        {
            return body.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
        }

        private static string Args(XElement body)
        {
            var values = body.Elements().Select(e => e.HasElements ? string.Join("/", e.Elements().Select(x => x.Value)) : e.Value).ToArray();
            return values.Length == 0 ? string.Empty : " " + string.Join(",", values);
        }

        private string Decrypt(string base64)
        {
            try
            {
                return Encoding.Unicode.GetString(m_rsa.Decrypt(Convert.FromBase64String(base64), false));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Record(string call)
        {
            lock (m_calls) { m_calls.Add(call); }
        }

        private static void Fault(HttpListenerContext context, string faultType, string reason)
        {
            Reply(context, 500, "<s:Fault><faultcode>s:Client</faultcode><faultstring xml:lang=\"en-US\">" + reason + "</faultstring><detail>" +
                "<NextivaWSFault xmlns=\"" + Ns + "\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><FaultType>" + faultType + "</FaultType><Message>" + reason +
                "</Message></NextivaWSFault></detail></s:Fault>");
        }

        private static void Reply(HttpListenerContext context, int status, string bodyXml)
        {
            var bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"" + Soap + "\"><s:Body>" + bodyXml + "</s:Body></s:Envelope>");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private void ServeRtsp()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_rtsp.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Describe(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>Answers one DESCRIBE with the SDP of the camera its URI names.</summary>
        private void Describe(TcpClient client)
        {
            // This stub reads one request, whatever its method, and answers it as a DESCRIBE
            // before the using block closes the connection; an RTSP server keeps the connection
            // open and answers OPTIONS, SETUP, PLAY and TEARDOWN on it as well.
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var request = new StringBuilder();
                    var buffer = new byte[1024];
                    while (!request.ToString().Contains("\r\n\r\n"))
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0) return;
                        request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }
                    var lines = request.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                    var uri = lines[0].Split(' ')[1];
                    var cseq = lines.Where(l => l.StartsWith("CSeq:", StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(5).Trim()).FirstOrDefault() ?? "1";
                    Camera camera;
                    lock (Cameras)
                    {
                        camera = Cameras.FirstOrDefault(c => LiveUri(c) == uri);
                    }
                    string reply;
                    if (camera == null)
                    {
                        reply = "RTSP/1.0 404 Not Found\r\nCSeq: " + cseq + "\r\nContent-Length: 0\r\n\r\n";
                    }
                    else
                    {
                        var sdp = "v=0\r\no=- 0 0 IN IP4 " + m_address + "\r\ns=" + camera.Name + "\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\na=control:" + uri +
                                  "\r\na=rtpmap:96 " + camera.Codec + "/90000\r\n";
                        reply = "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp;
                    }
                    var bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            if (m_http != null) m_http.Close();
            if (m_rtsp != null) m_rtsp.Stop();
        }
    }
}
