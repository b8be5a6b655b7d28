// Stand-in for a Hanwha/Samsung network camera (driver 020 SamsungUnitDriver): the ONVIF camera
// stand-in (OnvifDevice, by composition) plus, on the same port, the camera's SUNAPI pages (the
// SunapiRecorder stand-in answers the PTZ and media ones for channel 0) and its legacy cgi-bin PTZ
// pages ("Type2" PTZ heads). Not the vendor's firmware: only what the driver's jobs ask for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>
    /// Devices SamsungCamera PORT: ONVIF (SOAP, WS-UsernameToken) and, by GET with Basic
    /// authentication, attributes.cgi (the camera's attributes and the cgi descriptions of
    /// ptzcontrol, ptzconfig, image and eventsources), eventsources.cgi videoanalysis (the motion
    /// detection type and ROIs it keeps), media.cgi wisestream, image.cgi focus, io.cgi aux, the SUNAPI PTZ pages
    /// of channel 0, and cgi-bin about.cgi, ptz.cgi, system.cgi (the legacy PTZ's caps, moves and
    /// position). Other SUNAPI requests get the "NG" error page.
    /// </summary>
    public sealed class SamsungCamera : IDevice
    {
        public readonly OnvifDevice Onvif = new OnvifDevice { Manufacturer = "Samsung", Model = "SNP-6320", Imaging = true };
        public readonly SunapiRecorder Sunapi = new SunapiRecorder { Model = "SNP-6320", DeviceType = "NWC", DeviceName = "SNP-6320" };
        // Motion detection (eventsources.cgi videoanalysis): the detection type and the ROI
        // coordinates per ROI number.
        public string DetectionType = "Off";
        public readonly Dictionary<string, string> Rois = new Dictionary<string, string>();
        public string WiseStream = "Off";
        public string FocusMode;
        // The auxiliary outputs' states by the name io.cgi set them under (e.g. "Aux.1.State").
        public readonly Dictionary<string, string> Aux = new Dictionary<string, string>();
        private readonly List<string> m_requests = new List<string>();

        public SamsungCamera()
        {
            Onvif.VendorHttp = Http;
        }

        public int Port { get { return Onvif.Port; } }

        /// <summary>Every vendor (non-ONVIF) request's path and query, in the order received.</summary>
        public string[] Requests { get { lock (m_requests) return m_requests.ToArray(); } }

        /// <summary>ONVIF and the vendor pages take this user.</summary>
        public void SetCredentials(string user, string password)
        {
            Onvif.SetCredentials(user, password);
            Sunapi.UserName = user;
            Sunapi.Password = password;
        }

        public void Start(IPAddress address, int[] ports)
        {
            Onvif.Start(address, ports);
        }

        public void Dispose()
        {
            Onvif.Dispose();
        }

        private bool Http(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "GET")
                return false;
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var query = context.Request.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => context.Request.QueryString[k]);
            lock (m_requests)
                m_requests.Add(context.Request.Url.PathAndQuery);
            var response = context.Response;
            string body, contentType = "text/plain";
            if (!Sunapi.Authorized(context.Request.Headers["Authorization"]))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"iPOLiS\"");
                body = "401 Unauthorized\r\n";
            }
            else
            {
                lock (m_requests)
                    body = Answer(path, query, ref contentType) ?? Sunapi.Answer(path, query, out contentType);
            }
            var bytes = Encoding.ASCII.GetBytes(body);
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
            return true;
        }

        private string Answer(string path, Dictionary<string, string> query, ref string contentType)
        {
            string submenu, action, value;
            query.TryGetValue("msubmenu", out submenu);
            query.TryGetValue("action", out action);
            if (path.StartsWith("stw-cgi/attributes.cgi/", StringComparison.Ordinal))
            {
                contentType = "text/xml";
                var names = path.Substring("stw-cgi/attributes.cgi/".Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                XElement element = names[0] == "attributes" ? Attributes : Cgis.Elements("cgi").FirstOrDefault(c => (string)c.Attribute("name") == names[0]);
                // attributes/GROUP[/CATEGORY]: that part of the attributes.
                foreach (var name in names.Skip(1))
                    element = element?.Elements().FirstOrDefault(e => (string)e.Attribute("name") == name);
                return element == null ? null : "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + element;
            }
            switch (path + ":" + submenu + "/" + action)
            {
                case "stw-cgi/eventsources.cgi:videoanalysis/view":
                    return "Channel.0.DetectionType=" + DetectionType + "\r\nChannel.0.Sensitivity=Medium\r\nChannel.0.ROIMode=Detection\r\n" +
                           string.Concat(Rois.Select(r => "Channel.0.ROI." + r.Key + ".Coordinate=" + r.Value + "\r\n"));
                case "stw-cgi/eventsources.cgi:videoanalysis/set":
                    if (query.TryGetValue("DetectionType", out value))
                        DetectionType = value;
                    foreach (var key in query.Keys.Where(k => k.StartsWith("ROI.", StringComparison.Ordinal) && k.EndsWith(".Coordinate", StringComparison.Ordinal)))
                        Rois[key.Split('.')[1]] = query[key];
                    return "OK\r\n";
                case "stw-cgi/eventsources.cgi:videoanalysis/remove":
                    foreach (var key in query.Keys.Where(k => k.StartsWith("ROI.", StringComparison.Ordinal)))
                        Rois.Remove(key.Split('.')[1]);
                    return "OK\r\n";
                case "stw-cgi/media.cgi:wisestream/view":
                    return "Channel.0.Mode=" + WiseStream + "\r\n";
                case "stw-cgi/media.cgi:wisestream/control":
                    WiseStream = query.TryGetValue("Mode", out value) ? value : WiseStream;
                    return "OK\r\n";
                case "stw-cgi/io.cgi:aux/control":
                    foreach (var key in query.Keys.Where(k => k.StartsWith("Aux", StringComparison.Ordinal)))
                        Aux[key] = query[key];
                    return "OK\r\n";
                case "stw-cgi/image.cgi:focus/control":
                    query.TryGetValue("Mode", out FocusMode);
                    return "OK\r\n";
            }
            return path.StartsWith("cgi-bin/", StringComparison.Ordinal) ? Legacy(path, query) : null;
        }

        // ---------- the legacy cgi-bin PTZ (a "Type2" head): key:value lines ----------

        private string Legacy(string path, Dictionary<string, string> query)
        {
            var position = Sunapi.Positions[0];
            string value;
            switch (path)
            {
                case "cgi-bin/about.cgi":
                    return "ModelName:" + Onvif.Model + "\r\nCGI.Command.Control.PTZ:Type2\r\nVideo.1.PanTilt:True\r\nVideo.1.PanTilt.Speed:1,64\r\n" +
                           "Video.1.Zoom:True\r\nVideo.1.Zoom.Speed:1,8\r\nVideo.1.MaxPreset:128\r\nVideo.1.AutoFocus:True\r\n";
                case "cgi-bin/system.cgi":
                    return "iris:1\r\niris_manual:1\r\n";
                case "cgi-bin/ptz.cgi":
                    if (query.TryGetValue("query", out value))
                        return string.Format(CultureInfo.InvariantCulture, "pan:{0}\r\ntilt:{1}\r\nzoom:{2}\r\n", position[0], position[1], position[2]);
                    foreach (var axis in new[] { "pan", "tilt", "zoom" })
                    {
                        double number;
                        if (query.TryGetValue(axis, out value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                            position[Array.IndexOf(new[] { "pan", "tilt", "zoom" }, axis)] = number;
                    }
                    return "OK\r\n";
                case "cgi-bin/ptzmove.cgi":
                case "cgi-bin/control.cgi":
                case "cgi-bin/ptztrace.cgi":
                    return "OK\r\n";
            }
            return "NG\r\n";
        }

        // ---------- what attributes.cgi describes ----------

        private static XElement Attribute(string name, object value)
        {
            return new XElement("attribute", new XAttribute("name", name), new XAttribute("type", value is bool ? "bool" : "int"),
                new XAttribute("value", value is bool ? ((bool)value ? "True" : "False") : value.ToString()));
        }

        private static XElement Group(string name, params XElement[] categories)
        {
            return new XElement("group", new XAttribute("name", name), categories);
        }

        private static XElement Category(string name, params object[] content)
        {
            return new XElement("category", new XAttribute("name", name), content);
        }

        private static XElement Channel0(params XElement[] attributes)
        {
            return new XElement("channel", new XAttribute("number", 0), attributes);
        }

        private static XElement Parameter(string name, XElement type)
        {
            return new XElement("parameter", new XAttribute("name", name), new XElement("dataType", type));
        }

        private static XElement Range(string kind, int min, int max)
        {
            return new XElement(kind, new XAttribute("min", min), new XAttribute("max", max));
        }

        private static XElement Enum(params string[] values)
        {
            return new XElement("enum", values.Select(v => new XElement("entry", new XAttribute("value", v))));
        }

        private static XElement Action(string submenu, string action, params XElement[] parameters)
        {
            return new XElement("submenu", new XAttribute("name", submenu), new XElement("action", new XAttribute("name", action), parameters));
        }

        private static XElement Cgi(string name, params XElement[] submenus)
        {
            return new XElement("cgi", new XAttribute("name", name), submenus);
        }

        private static readonly XElement Attributes = new XElement("attributes",
            Group("System", Category("Limit", Attribute("MaxChannel", 1))),
            Group("PTZSupport",
                Category("Support", Channel0(new[] { "Continuous", "Absolute", "Relative", "Query" }
                    .SelectMany(kind => new[] { "Pan", "Tilt", "Zoom" }.Select(axis => Attribute(kind + "." + axis, true)))
                    .Concat(new[] { Attribute("Continuous.Focus", true), Attribute("Preset", true), Attribute("Home", true), Attribute("AutoRun", true) }).ToArray())),
                Category("Limit", Channel0(Attribute("MaxPreset", 255)))),
            Group("Image", Category("Support", Channel0(Attribute("SimpleFocus", true)))),
            Group("Eventsource", Category("Limit", Attribute("MaxROI", 2), Attribute("ROICoordinate.MinX", 0), Attribute("ROICoordinate.MaxX", 1919),
                Attribute("ROICoordinate.MinY", 0), Attribute("ROICoordinate.MaxY", 1079))),
            Group("IO", Category("Support", Attribute("Aux", true)), Category("Limit", Attribute("MaxAux", 1))));

        private static readonly XElement Cgis = new XElement("cgis",
            Cgi("ptzcontrol",
                Action("absolute", "control", Parameter("Pan", Range("float", 0, 360)), Parameter("Tilt", Range("float", -90, 90)), Parameter("Zoom", Range("float", 1, 32))),
                Action("relative", "control", Parameter("Pan", Range("float", -360, 360)), Parameter("Tilt", Range("float", -180, 180)), Parameter("Zoom", Range("float", -32, 32))),
                Action("continuous", "control", Parameter("Pan", Range("int", -100, 100)), Parameter("Tilt", Range("int", -100, 100)), Parameter("Zoom", Range("int", -100, 100))),
                Action("preset", "control", Parameter("Preset", Range("int", 1, 255)))),
            Cgi("ptzconfig", Action("autorun", "set", Parameter("Mode", Enum("Off", "Home")), Parameter("ActivationTime", Enum("10", "30", "60")))),
            Cgi("image",
                Action("focus", "set", Parameter("Mode", Enum("SimpleFocus", "AutoFocus", "Manual"))),
                Action("camera", "set", Parameter("IrisMode", Enum("Auto", "Manual")), Parameter("IrisFno", Enum("F1.6", "F2.0", "F2.8")))),
            Cgi("eventsources", Action("videoanalysis", "set",
                Parameter("DetectionType", Enum("Off", "MotionDetection", "IntelligentVideo", "MDAndIV")),
                Parameter("MaximumObjectSize", new XElement("string", new XAttribute("format", "w,h"), new XAttribute("formatInfo", "w(Min=1,Max=1920),h(Min=1,Max=1080)"))),
                Parameter("MinimumObjectSize", new XElement("string", new XAttribute("format", "w,h"), new XAttribute("formatInfo", "w(Min=1,Max=1920),h(Min=1,Max=1080)"))),
                Parameter("ROI.#.Coordinate", new XElement("string", new XAttribute("format", "x1,y1,x2,y2"))))));
    }
}
