// Stands in for a Basler IP camera (BIP/BIP2 series) as driver 033 (BaslerUnitDriver) sees it: the
// parameter CGI cgi-bin/param_if.cgi on the HTTP port, behind Basic authentication, answering from
// a small parameter table of its own, and the alarm HTTP action that calls the URL the driver set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices BaslerCamera PORT: the camera's CGI on 127.0.0.1:PORT. A request
    /// "NumActions=N&amp;Action_i=Name[.Verb][&amp;Parameter_i_0=value]" gets one line per action:
    /// "Return_i=value", or "Error_i=..." for a name the camera does not have. Stream.*, IO.*,
    /// Motion.* and Alarm.* parameters belong to the stream, I/O group, region or alarm source/action
    /// that the matching selector chose last. A Motion.Mask is taken only with the 8 rows of 8 hex
    /// digits of the camera's block grid; each value taken is written to Log. The JPEG slot is
    /// cropped to the sensor's centre quarter. GET /trigger?source=Motion|PIO[&amp;end=1] makes the
    /// camera run its HTTP alarm action (a test hook, not a camera page).
    /// </summary>
    public class BaslerCamera : IDevice
    {
        private static readonly string[] Verbs = { "SetValue", "GetValue", "GetMin", "GetMax", "GetEntries", "Execute" };
        private static readonly Dictionary<string, string> SelectorOf = new Dictionary<string, string>
        {
            { "Stream.", "Stream.StreamSelector" },
            { "IO.", "IO.IOSelector" },
            { "Motion.", "Motion.RegionSelector" },
            { "Alarm.Source", "Alarm.SourceSelector" },
            { "Alarm.Action", "Alarm.ActionSelector" },
            { "Alarm.HTTPURL", "Alarm.ActionSelector" },
        };

        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_limits = new Dictionary<string, string>();
        private readonly HashSet<string> m_executables = new HashSet<string> { "System.Reboot", "Network.Commit", "Serial.Commit", "Streaming.Commit", "Stream.AlarmBufferDisable" };
        private HttpListener m_listener;

        public BaslerCamera()
        {
            UserName = "admin";
            Password = "admin";
            Set("SysInfo.ModelName", "BIP2-1300c");
            Set("SysInfo.MACAddress", "00:30:53:0A:0B:0C");
            Set("Global.OperationMode", "Normal");
            Set("Stream.StreamSelector", "0");
            Set("IO.IOSelector", "0");
            Set("Motion.RegionSelector", "0");
            Set("Alarm.SourceSelector", "PIO");
            Set("Alarm.ActionSelector", "HTTP");
            // Three encoder slots: H.264, JPEG, off.
            var encoders = new[] { "H_264", "JPEG", "Off" };
            for (var slot = 0; slot < 3; slot++)
            {
                Set("Stream.EncoderType[" + slot + "]", encoders[slot]);
                Set("Stream.Quality[" + slot + "]", "70");
                Set("Stream.Bitrate[" + slot + "]", "4000");
                Set("Stream.EncoderMode[" + slot + "]", "CBR");
                Set("Stream.GopLength_ms[" + slot + "]", "1000");
                Set("Stream.FrameRateScaling[" + slot + "]", "FpsScale_1_1");
                Set("Stream.AlarmBufferSize[" + slot + "]", "10");
                Set("Stream.PostAlarmBufferSize[" + slot + "]", "10");
                // The JPEG slot streams the centre quarter of the sensor (its cropping).
                Set("Stream.AOILeft[" + slot + "]", slot == 1 ? "320" : "0");
                Set("Stream.AOITop[" + slot + "]", slot == 1 ? "240" : "0");
                Set("Stream.AOIWidth[" + slot + "]", slot == 1 ? "640" : "1280");
                Set("Stream.AOIHeight[" + slot + "]", slot == 1 ? "480" : "960");
            }
            Set("Sensor.FrameRateMode", "Fps_30");
            Set("Sensor.AOILeft", "0");
            Set("Sensor.AOITop", "0");
            Set("Sensor.AOIWidth", "1280");
            Set("Sensor.AOIHeight", "960");
            Set("Sensor.AOIWidthMax", "1280");
            Set("Sensor.AOIHeightMax", "960");
            // Five motion regions, each a mask of 8 rows of 32 blocks (8 hex digits a row).
            for (var region = 0; region < 5; region++)
            {
                Set("Motion.Mask[" + region + "]", string.Join(",", Enumerable.Repeat("00000000", 8)));
                Set("Motion.Sensitivity[" + region + "]", "50");
                Set("Motion.MotionThreshold[" + region + "]", "10000");
                Set("Motion.MotionLimit[" + region + "]", "100000");
                Set("Motion.MotionDetectionMode[" + region + "]", "Off");
            }
            // Three I/O groups: one input, two outputs.
            var directions = new[] { "Input", "Output", "Output" };
            for (var group = 0; group < 3; group++)
            {
                Set("IO.Direction[" + group + "]", directions[group]);
                Set("IO.Invert[" + group + "]", "0");
                Set("IO.State[" + group + "]", "0");
                Set("IO.Function[" + group + "]", directions[group] == "Input" ? "AlarmTrigger" : "UserOutput");
            }
            foreach (var source in new[] { "PIO", "MotionDetection" })
            {
                Set("Alarm.SourceEnable[" + source + "]", "0");
            }
            Set("Alarm.ActionEnable[HTTP]", "0");
            Set("Alarm.HTTPURL[HTTP]", string.Empty);
            Set("Alarm.HTTPURLAlarmEnd[HTTP]", string.Empty);
            Set("Network.DHCP", "0");
            Set("Network.IPAddress", "127.0.0.1");
            Set("Network.Gateway", "127.0.0.254");
            Set("Network.NetPrefix", "24");
            Set("ImageControls.Saturation", "128");
            Set("ImageControls.ExposureOffset", "0");
            Set("Serial.LineConfig", "8N1");
            Set("Serial.BaudRate", "B_9600");
            Set("Serial.Port", "22344");
            Set("Serial.Mode", "S_RS232");
            Set("Serial.Forwarding", "0");
            Set("Streaming.Enabled", "1");
            Set("Streaming.Multicast", "0");
            Set("Streaming.MulticastOnDemand", "0");
            Set("Streaming.MulticastIP", "239.0.0.1");
            Set("Streaming.MulticastPort", "5000");
            Set("Streaming.RTSPPort", "554");
            m_limits["Stream.Quality.GetMin"] = "1";
            m_limits["Stream.Quality.GetMax"] = "100";
            m_limits["Stream.Bitrate.GetMin"] = "100";
            m_limits["Stream.Bitrate.GetMax"] = "10000";
            m_limits["Stream.GopLength_ms.GetMin"] = "100";
            m_limits["Stream.GopLength_ms.GetMax"] = "10000";
            m_limits["Stream.FrameRateScaling.GetEntries"] = "(0,\"FpsScale_1_1\"),(1,\"FpsScale_1_2\"),(2,\"FpsScale_1_4\")";
            m_limits["ImageControls.Saturation.GetMin"] = "0";
            m_limits["ImageControls.Saturation.GetMax"] = "255";
            m_limits["ImageControls.ExposureOffset.GetMin"] = "-100";
            m_limits["ImageControls.ExposureOffset.GetMax"] = "100";
        }

        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>Where each value the camera takes is written (standard output unless set).</summary>
        public System.IO.TextWriter Log { get; set; } = Console.Out;

        /// <summary>How many System.Reboot actions the camera ran.</summary>
        public int Reboots { get; private set; }

        /// <summary>The value a parameter holds now ("Name" or "Name[selector]").</summary>
        public string Get(string key)
        {
            lock (m_lock)
            {
                string value;
                return m_values.TryGetValue(key, out value) ? value : null;
            }
        }

        public void Set(string key, string value)
        {
            lock (m_lock)
            {
                m_values[key] = value;
            }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, ports[0]));
            m_listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "BaslerCamera" }.Start();
        }

        /// <summary>
        /// Runs the camera's HTTP alarm action for an alarm source: the start URL with the source flag
        /// and the alarm number, or with end the alarm-end URL. Nothing is called unless the source and
        /// the HTTP action are enabled and a URL is set. Returns the URL called, or null.
        /// </summary>
        public string Trigger(string source, bool end = false)
        {
            var sourceKey = source == "Motion" ? "MotionDetection" : source;
            if (Get("Alarm.SourceEnable[" + sourceKey + "]") != "1" || Get("Alarm.ActionEnable[HTTP]") != "1")
            {
                return null;
            }
            var url = Get(end ? "Alarm.HTTPURLAlarmEnd[HTTP]" : "Alarm.HTTPURL[HTTP]");
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            url += (url.Contains("?") ? "&" : "?") + "Source_" + source + "=1&nr=0";
            using (var client = new WebClient())
            {
                client.DownloadString(url);
            }
            return url;
        }

        public void Dispose()
        {
            if (m_listener != null)
            {
                m_listener.Close();
                m_listener = null;
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                string page;
                if (path == "trigger")
                {
                    page = Trigger(context.Request.QueryString["source"], context.Request.QueryString["end"] == "1") ?? "not armed";
                }
                else if (!Authorized(context.Request))
                {
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Basler\"");
                    context.Response.Close();
                    return;
                }
                else if (path == "cgi-bin/param_if.cgi")
                {
                    page = Actions(context.Request.Url.Query.TrimStart('?'));
                }
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                var bytes = Encoding.ASCII.GetBytes(page);
                context.Response.ContentType = "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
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

        private string Actions(string query)
        {
            var fields = new Dictionary<string, string>();
            foreach (var field in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = field.Split(new[] { '=' }, 2);
                fields[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : string.Empty;
            }
            int count;
            string text;
            if (!fields.TryGetValue("NumActions", out text) || !int.TryParse(text, out count))
            {
                return "Error_0=NumActions missing\n";
            }
            var page = new StringBuilder();
            lock (m_lock)
            {
                for (var i = 0; i < count; i++)
                {
                    string action;
                    fields.TryGetValue("Action_" + i, out action);
                    string value;
                    fields.TryGetValue("Parameter_" + i + "_0", out value);
                    string reply;
                    page.Append(Run(action ?? string.Empty, value, out reply) ? "Return_" : "Error_").Append(i).Append('=').Append(reply).Append('\n');
                }
            }
            return page.ToString();
        }

        /// <summary>One action on the table; false with a reason when the camera refuses it.</summary>
        private bool Run(string action, string value, out string reply)
        {
            var verb = "GetValue";
            var name = action;
            var dot = action.LastIndexOf('.');
            if (dot > 0 && Verbs.Contains(action.Substring(dot + 1)))
            {
                verb = action.Substring(dot + 1);
                name = action.Substring(0, dot);
            }
            if (verb == "Execute")
            {
                reply = m_executables.Contains(name) ? "0" : "unknown action " + name;
                if (name == "System.Reboot")
                {
                    Reboots++;
                }
                return m_executables.Contains(name);
            }
            if (verb == "GetMin" || verb == "GetMax" || verb == "GetEntries")
            {
                return m_limits.TryGetValue(name + "." + verb, out reply) || Refuse(name, out reply);
            }
            var key = Key(name);
            if (!m_values.ContainsKey(key))
            {
                return Refuse(name, out reply);
            }
            if (verb == "SetValue")
            {
                if (value == null)
                {
                    reply = "missing value";
                    return false;
                }
                if (name == "Motion.Mask" && !System.Text.RegularExpressions.Regex.IsMatch(value, "^[0-9A-Fa-f]{8}(,[0-9A-Fa-f]{8}){7}$"))
                {
                    reply = "mask is not 8 rows of 32 blocks";
                    return false;
                }
                m_values[key] = value;
                Log.WriteLine("BaslerCamera: " + key + "=" + value);
            }
            reply = m_values[key];
            return true;
        }

        private static bool Refuse(string name, out string reply)
        {
            reply = "unknown parameter " + name;
            return false;
        }

        /// <summary>The table key of a parameter: with the selector's current value where it has one.</summary>
        private string Key(string name)
        {
            foreach (var pair in SelectorOf)
            {
                if (name.StartsWith(pair.Key, StringComparison.Ordinal) && name != pair.Value)
                {
                    return name + "[" + m_values[pair.Value] + "]";
                }
            }
            return name;
        }
    }
}
