// Stands in for a DrasaNo ("Mango") Raven-HX104 video encoder (driver 035_TelroVex): not the vendor's
// firmware, only the XML pages, CGIs and the virtual serial port the driver's jobs use, on 127.0.0.1,
// and the TTL-input events the unit posts to the event server it was given.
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
    /// <summary>
    /// Devices TelroVexEncoder PORT [SERIALPORT]: behind HTTP Basic (admin / admin), answers
    /// GET /user/NAME.xml with its page NAME (NetworkSettings, AnalogVideoSettings with four channels,
    /// VideoAnalyticsEventManager, and its TTL state as GetTTLStatus / TTL_STATUS) and POST
    /// /user/NAME.cgi by taking the posted page (SetTTLStatus takes the TTL outputs) and answering the
    /// page as it now stands; GET /user/ResetDsp.cgi answers "ResetDsp&amp;202 Accepted&lt;BR&gt;".
    /// The virtual serial port (SERIALPORT, 22344 by default) answers the 4-byte settings word with
    /// 4 zero bytes, then echoes every byte back. SetInput posts the TTL inputs to
    /// http://PostEventN:Port PostEventURI for each post-event slot that is checked.
    /// </summary>
    public sealed class TelroVexEncoder : IDevice
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, XElement> m_pages = new Dictionary<string, XElement>(StringComparer.Ordinal);
        private readonly List<string> m_requests = new List<string>();
        private readonly List<byte> m_serialReceived = new List<byte>();
        private HttpListener m_http;
        private TcpListener m_serial;

        public TelroVexEncoder()
        {
            m_pages["NetworkSettings"] = XElement.Parse(
                "<NetworkSettings><MAC_Address value=\"00:0F:7C:35:00:01\"/><HostName value=\"raven\"/><UseDHCP checked=\"false\"/>" +
                "<DomainName value=\"\"/><IPAddress value=\"127.0.0.1\"/><SubnetMask value=\"255.255.255.0\"/>" +
                "<DefaultGateway value=\"127.0.0.1\"/><DNS_Server value=\"127.0.0.1\"/><UserMessages value=\"\"/></NetworkSettings>");
            var analog = new XElement("AnalogVideoSettings", new XAttribute("id", "AnalogVideoSettings"));
            for (int i = 0; i < 4; i++)
            {
                analog.Add(XElement.Parse(
                    "<Channel value=\"" + i + "\" id=\"Channel\"><VideoStandard value=\"PAL\"/><ConnectionType value=\"composite\"/>" +
                    "<InputConnector value=\"" + i + "\"/><VideoOut value=\"off\"/><Loopback value=\"off\"/><Brightness value=\"50\"/>" +
                    "<Contrast value=\"50\"/><Color value=\"50\"/><Hue value=\"0\"/><DeInterlace value=\"off\"/><Denoise value=\"off\"/></Channel>"));
            }
            m_pages["AnalogVideoSettings"] = analog;
            m_pages["VideoAnalyticsEventManager"] = XElement.Parse(
                "<VideoAnalyticsEventManager id=\"VideoAnalyticsEventManager\"><TCPServer checked=\"false\"/><RoverBroadcast checked=\"false\"/>" +
                "<Port value=\"80\"/><PostEventURI value=\"\"/><PostCameraStatusURI value=\"\"/><PostEvent1 checked=\"false\" value=\"\"/>" +
                "<PostEvent2 checked=\"false\" value=\"\"/><PostCameraStatus1 checked=\"false\" value=\"\"/><PostCameraStatus2 checked=\"false\" value=\"\"/>" +
                "<PostStatusPeriod value=\"60\"/><IncludeImages checked=\"false\"/><UserMessages value=\"\"/></VideoAnalyticsEventManager>");
            m_pages["TTL_Status"] = XElement.Parse(
                "<TTL_Status><INPUT_TTLS><TTL_IN value=\"0\"><status value=\"0\"/></TTL_IN></INPUT_TTLS>" +
                "<DEFAULT_OUTPUT_TTLS><TTL_OUT value=\"0\"><status value=\"0\"/></TTL_OUT></DEFAULT_OUTPUT_TTLS>" +
                "<OUTPUT_TTLS><TTL_OUT value=\"0\"><status value=\"0\"/></TTL_OUT><CURRENT_TTL_OUT value=\"0\"><status value=\"0\"/></CURRENT_TTL_OUT></OUTPUT_TTLS></TTL_Status>");
        }

        public string UserName { get; set; } = "admin";
        public string Password { get; set; } = "admin";

        /// <summary>The HTTP port (the first one given; 0 picks a free one).</summary>
        public int Port { get; private set; }

        /// <summary>The virtual serial port's TCP port (the second one given, else 22344).</summary>
        public int SerialPort { get; private set; }

        /// <summary>ResetDsp.cgi calls received.</summary>
        public int Resets { get; private set; }

        /// <summary>The settings word the last serial connection sent (baud code, port, bits, parity).</summary>
        public uint SerialSettings { get; private set; }

        /// <summary>Every authorized request as "METHOD path", in order.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        /// <summary>The bytes received on the serial port after the settings word.</summary>
        public byte[] SerialReceived
        {
            get { lock (m_lock) { return m_serialReceived.ToArray(); } }
        }

        /// <summary>A value of a page: "Page/Element/attribute" (first match), or null.</summary>
        public string Get(string path)
        {
            var parts = path.Split('/');
            lock (m_lock)
            {
                XElement element = m_pages[parts[0]];
                foreach (var name in parts.Skip(1).Take(parts.Length - 2))
                {
                    element = element?.Descendants(name).FirstOrDefault();
                }
                return element?.Attribute(parts[parts.Length - 1])?.Value;
            }
        }

        public void Start(IPAddress address, int[] ports)
        {
            Port = ports.Length > 0 && ports[0] != 0 ? ports[0] : FreePort(address);
            SerialPort = ports.Length > 1 ? ports[1] : 22344;
            m_http = new HttpListener();
            m_http.Prefixes.Add("http://" + address + ":" + Port + "/");
            m_http.Start();
            m_serial = new TcpListener(address, SerialPort);
            m_serial.Start();
            new Thread(AcceptHttp) { IsBackground = true, Name = "TelroVexEncoder" }.Start();
            new Thread(AcceptSerial) { IsBackground = true, Name = "TelroVexEncoder serial" }.Start();
        }

        public void Dispose()
        {
            try { m_http?.Close(); } catch (Exception) { }
            m_serial?.Stop();
        }

        /// <summary>
        /// TTL input PIN (zero-based) goes to STATE ("1" or "0"): posts the inputs to each checked
        /// post-event slot. Returns the URLs posted to.
        /// </summary>
        public string[] SetInput(int pin, string state)
        {
            string body;
            var urls = new List<string>();
            lock (m_lock)
            {
                var ttl = m_pages["TTL_Status"];
                ttl.Element("INPUT_TTLS").Elements("TTL_IN").Single(e => (int)e.Attribute("value") == pin).Element("status").SetAttributeValue("value", state);
                body = new XElement("TTL_Status", new XElement(ttl.Element("INPUT_TTLS"))).ToString();
                var manager = m_pages["VideoAnalyticsEventManager"];
                foreach (var slot in new[] { "PostEvent1", "PostEvent2" })
                {
                    var target = manager.Element(slot);
                    if ((string)target.Attribute("checked") == "true" && ((string)target.Attribute("value")).Length > 0)
                    {
                        urls.Add("http://" + (string)target.Attribute("value") + ":" + (string)manager.Element("Port").Attribute("value") +
                                 (string)manager.Element("PostEventURI").Attribute("value"));
                    }
                }
            }
            foreach (var url in urls)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Timeout = 5000;
                request.KeepAlive = false;
                request.ContentType = "application/xml";
                var data = Encoding.UTF8.GetBytes(body);
                request.ContentLength = data.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (request.GetResponse())
                {
                }
            }
            return urls.ToArray();
        }

        private static int FreePort(IPAddress address)
        {
            var listener = new TcpListener(address, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void AcceptHttp()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            return pair == UserName + ":" + Password;
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                if (!Authorized(request))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"Mango\"");
                    Reply(response, "text/html", "<html><body>401 Unauthorized</body></html>");
                    return;
                }
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.GetEncoding("iso-8859-1")))
                {
                    body = reader.ReadToEnd();
                }
                var path = request.Url.AbsolutePath;
                lock (m_lock)
                {
                    m_requests.Add(request.HttpMethod + " " + path);
                }
                if (path == "/user/ResetDsp.cgi")
                {
                    lock (m_lock) { Resets++; }
                    Reply(response, "text/html", "ResetDsp&202 Accepted<BR>");
                    return;
                }
                string page = PageOf(path);
                if (page == null)
                {
                    response.StatusCode = 404;
                    Reply(response, "text/html", "<html><body>404 Not Found</body></html>");
                    return;
                }
                string answer;
                lock (m_lock)
                {
                    if (request.HttpMethod == "POST")
                    {
                        var posted = XElement.Parse(body);
                        if (posted.Name.LocalName != page)
                        {
                            response.StatusCode = 400;
                            Reply(response, "text/html", "<html><body>400 Bad Request</body></html>");
                            return;
                        }
                        if (page == "TTL_Status")
                        {
                            var outputs = posted.Element("OUTPUT_TTLS");
                            if (outputs != null)
                            {
                                m_pages[page].Element("OUTPUT_TTLS").ReplaceWith(new XElement(outputs));
                            }
                        }
                        else
                        {
                            m_pages[page] = posted;
                        }
                    }
                    answer = m_pages[page].ToString();
                }
                Reply(response, "text/xml", "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\n" + answer);
            }
            catch (Exception ex)
            {
                try
                {
                    response.StatusCode = 500;
                    Reply(response, "text/html", ex.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        private static string PageOf(string path)
        {
            switch (path)
            {
                case "/user/NetworkSettings.xml":
                case "/user/NetworkSettings.cgi":
                    return "NetworkSettings";
                case "/user/AnalogVideoSettings.xml":
                case "/user/AnalogVideoSettings.cgi":
                    return "AnalogVideoSettings";
                case "/user/VideoAnalyticsEventManager.xml":
                case "/user/VideoAnalyticsEventManager.cgi":
                    return "VideoAnalyticsEventManager";
                case "/user/GetTTLStatus.xml":
                case "/user/TTL_STATUS.xml":
                case "/user/SetTTLStatus.cgi":
                    return "TTL_Status";
                default:
                    return null;
            }
        }

        private static void Reply(HttpListenerResponse response, string contentType, string text)
        {
            var data = Encoding.GetEncoding("iso-8859-1").GetBytes(text);
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.KeepAlive = false;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        private void AcceptSerial()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_serial.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => ServeSerial(client));
            }
        }

        private void ServeSerial(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var word = new byte[4];
                    int read = 0;
                    while (read < 4)
                    {
                        int n = stream.Read(word, read, 4 - read);
                        if (n <= 0)
                        {
                            return;
                        }
                        read += n;
                    }
                    SerialSettings = BitConverter.ToUInt32(word, 0);
                    stream.Write(new byte[4], 0, 4);
                    var buffer = new byte[1024];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        lock (m_lock)
                        {
                            m_serialReceived.AddRange(buffer.Take(count));
                        }
                        stream.Write(buffer, 0, count);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
