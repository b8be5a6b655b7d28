// Stand-in for a camera's VAPIX SOAP web services (057 DorneRa): answers, over SOAP 1.2 at
// /vapix/services on 127.0.0.1, the entry service's GetServices, the event service's
// GetEventInstances and the light service's GetLightInformation, Activate/DeactivateLight and
// Get/SetLightSynchronizeDayNightMode, from a small state of its own. HTTP Digest (or Basic) is checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>Devices DorneRaCamera PORT: every service at /vapix/services, user root/pass by default.</summary>
    public sealed class DorneRaCamera : IDevice
    {
        public static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        public static readonly XNamespace Entry = "http://www.axis.com/vapix/ws/entry";
        public static readonly XNamespace Aev = "http://www.axis.com/vapix/ws/event1";
        public static readonly XNamespace Light = "http://www.axis.com/vapix/ws/light";
        public static readonly XNamespace Wstop = "http://docs.oasis-open.org/wsn/t-1";
        public static readonly XNamespace Tns1 = "http://www.onvif.org/ver10/topics";
        public static readonly XNamespace Tnsaxis = "http://www.axis.com/2009/event/topics";
        private const string Realm = "AXIS_standin";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly object m_lock = new object();
        private readonly string m_nonce = Guid.NewGuid().ToString("N");

        // ---- the camera's state
        public string UserName = "root";
        public string Password = "pass";
        public readonly List<string> Services = new List<string> { Entry.NamespaceName, Aev.NamespaceName, Light.NamespaceName };
        public readonly List<LightState> Lights = new List<LightState> { new LightState { Id = "led0", Type = "IR", Synchronize = true } };
        public readonly List<string> Calls = new List<string>();
        /// <summary>The topic set GetEventInstances returns: a device I/O port and one camera application.</summary>
        public XElement TopicSet = new XElement(Wstop + "TopicSet",
            new XAttribute(XNamespace.Xmlns + "wstop", Wstop), new XAttribute(XNamespace.Xmlns + "aev", Aev),
            new XAttribute(XNamespace.Xmlns + "tns1", Tns1), new XAttribute(XNamespace.Xmlns + "tnsaxis", Tnsaxis),
            new XElement(Tns1 + "Device",
                new XElement(Tnsaxis + "IO", new XAttribute(Aev + "NiceName", "I/O"),
                    Topic("Port", "Input port", Item("SourceInstance", "port", "xsd:int", false), Item("DataInstance", "state", "xsd:boolean", true)))),
            new XElement(Tnsaxis + "CameraApplicationPlatform",
                new XElement(Tnsaxis + "VMD", new XAttribute(Aev + "NiceName", "Video Motion Detection"),
                    Topic("Camera1Profile1", "VMD 4: Profile 1", Item("DataInstance", "active", "xsd:boolean", true)))));

        public sealed class LightState
        {
            public string Id, Type;
            public bool On, Synchronize, Enabled = true;
        }

        private static XElement Topic(string name, string niceName, params XElement[] instances)
        {
            return new XElement(name, new XAttribute(Wstop + "topic", "true"), new XAttribute(Aev + "NiceName", niceName),
                new XElement(Aev + "MessageInstance", new XAttribute(Aev + "isProperty", "true"), instances));
        }

        private static XElement Item(string group, string name, string type, bool isState)
        {
            var item = new XElement(Aev + "SimpleItemInstance", new XAttribute("Type", type), new XAttribute("Name", name));
            if (isState)
                item.Add(new XAttribute("isPropertyState", "true"));
            return new XElement(Aev + group, item);
        }

        public int Port { get; private set; }
        public string ServicesAddress { get { return "http://127.0.0.1:" + Port + "/vapix/services"; } }

        public void Start(IPAddress address, int[] ports)
        {
            Port = ports[0];
            if (Port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(address, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_listener.Prefixes.Add("http://" + address + ":" + Port + "/");
            m_listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "DorneRa camera stand-in" }.Start();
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
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                if (!Authorized(context.Request))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Digest realm=\"" + Realm + "\", nonce=\"" + m_nonce + "\", qop=\"auth\", algorithm=MD5");
                    response.Close();
                    return;
                }
                if (context.Request.Url.AbsolutePath != "/vapix/services")
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                var operation = XDocument.Parse(body).Root.Element(S + "Body").Elements().First();
                XElement reply;
                lock (m_lock)
                {
                    Calls.Add(operation.Name.LocalName);
                    reply = Operation(operation, "http://" + context.Request.Url.Authority + "/vapix/services");
                }
                var envelope = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", S), new XElement(S + "Body", reply));
                var bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
                // Every fault built here carries the Sender code yet goes out with status 500,
                // whereas the SOAP 1.2 HTTP binding sends Sender faults with 400.
                response.StatusCode = reply.Name == S + "Fault" ? 500 : 200;
                response.ContentType = "application/soap+xml; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("DorneRaCamera: " + e.Message);
                try { response.StatusCode = 500; response.Close(); } catch (Exception) { }
            }
        }

        private XElement Operation(XElement request, string xaddr)
        {
            var ns = request.Name.Namespace;
            var name = request.Name.LocalName;
            // GetServices is answered even when the entry namespace has been taken out of
            // Services, and every listed service reports the address the request came in on as its
            // XAddr.
            if (ns == Entry && name == "GetServices")
                return new XElement(Entry + "GetServicesResponse", Services.Select(s =>
                    new XElement(Entry + "Service", new XElement(Entry + "Namespace", s), new XElement(Entry + "XAddr", xaddr))));
            if (ns == Aev && name == "GetEventInstances" && Services.Contains(Aev.NamespaceName))
                return new XElement(Aev + "GetEventInstancesResponse", new XElement(TopicSet));
            if (ns == Light && Services.Contains(Light.NamespaceName))
            {
                // Automatic intensity mode, automatic angle-of-illumination mode and Error are
                // fixed at false for every light; only Enabled, the day/night sync and the on
                // state come from LightState.
                if (name == "GetLightInformation")
                    return new XElement(Light + "GetLightInformationResponse", new XElement(Light + "LightInfo", Lights.Select(l =>
                        new XElement(Light + "LightInformation", new XElement(Light + "LightID", l.Id), new XElement(Light + "LightType", l.Type),
                            new XElement(Light + "Enabled", Bool(l.Enabled)), new XElement(Light + "SynchronizeDayNightMode", Bool(l.Synchronize)),
                            new XElement(Light + "LightState", Bool(l.On)), new XElement(Light + "AutomaticIntensityMode", "false"),
                            new XElement(Light + "AutomaticAngleOfIlluminationMode", "false"), new XElement(Light + "Error", "false")))));
                // A request without LightID reads as null here and matches no light, so it gets
                // the InvalidArgVal fault.
                var light = Lights.FirstOrDefault(l => l.Id == (string)request.Element(Light + "LightID"));
                if (light == null)
                    return Fault("ter:InvalidArgVal", "No such light");
                switch (name)
                {
                    case "ActivateLight": light.On = true; return new XElement(Light + "ActivateLightResponse");
                    case "DeactivateLight": light.On = false; return new XElement(Light + "DeactivateLightResponse");
                    case "GetLightSynchronizeDayNightMode":
                        return new XElement(Light + "GetLightSynchronizeDayNightModeResponse", new XElement(Light + "DayNightSync", Bool(light.Synchronize)));
                    case "SetLightSynchronizeDayNightMode":
                        light.Synchronize = (bool)request.Element(Light + "Synchronize");
                        return new XElement(Light + "SetLightSynchronizeDayNightModeResponse");
                }
            }
            return Fault("ter:ActionNotSupported", "Unknown operation " + name);
        }

        private static string Bool(bool value) { return value ? "true" : "false"; }

        private static XElement Fault(string subcode, string reason)
        {
            return new XElement(S + "Fault",
                new XElement(S + "Code", new XElement(S + "Value", "SOAP-ENV:Sender"), new XElement(S + "Subcode", new XElement(S + "Value", subcode))),
                new XElement(S + "Reason", new XElement(S + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)));
        }

        /// <summary>Digest (qop=auth, MD5) with this stand-in's nonce, or Basic.</summary>
        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(header))
                return false;
            if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())) == UserName + ":" + Password;
            if (!header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
                return false;
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in SplitFields(header.Substring(7)))
            {
                var eq = part.IndexOf('=');
                if (eq > 0)
                    fields[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim().Trim('"');
            }
            string Field(string key) { string v; return fields.TryGetValue(key, out v) ? v : string.Empty; }
            // Only username, nonce and response are compared: realm, algorithm and nc are not
            // checked, and uri is hashed as sent without being matched against the request's own
            // URI, which HTTP Digest expects the server to do.
            if (Field("username") != UserName || Field("nonce") != m_nonce)
                return false;
            var ha1 = Md5(UserName + ":" + Realm + ":" + Password);
            var ha2 = Md5(request.HttpMethod + ":" + Field("uri"));
            // Without qop the older Digest form, without nc and cnonce, is accepted too, though
            // the challenge asks for qop=auth.
            var expected = string.IsNullOrEmpty(Field("qop"))
                ? Md5(ha1 + ":" + m_nonce + ":" + ha2)
                : Md5(ha1 + ":" + m_nonce + ":" + Field("nc") + ":" + Field("cnonce") + ":" + Field("qop") + ":" + ha2);
            return string.Equals(expected, Field("response"), StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> SplitFields(string value)
        {
            var current = new StringBuilder();
            var quoted = false;
            foreach (var c in value)
            {
                if (c == '"') quoted = !quoted;
                if (c == ',' && !quoted) { yield return current.ToString(); current.Clear(); }
                else current.Append(c);
            }
            if (current.Length > 0) yield return current.ToString();
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }
}
