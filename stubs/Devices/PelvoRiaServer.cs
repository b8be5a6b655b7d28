// Stands in for a Pelvivo camera server (driver 023_PelvoRia): its JSON HTTP API, which lists the
// server's cameras (/api/config/cams.json) and the live state of a camera (/{port}/api/cams.json),
// both filtered by ?cam_mac=. Not the vendor's server: a small camera table of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices PelvoRiaServer PORT...: the same API on each port (the driver's discovery fixes 80).
    /// </summary>
    public sealed class PelvoRiaServer : IDevice
    {
        public sealed class Camera
        {
            public string Name;
            public string Mac;
            public string Address;
            public int Port;
            public bool Online;
            public string RtspUrl;
            public string VideoUrl;
        }

        private readonly List<HttpListener> m_listeners = new List<HttpListener>();

        public PelvoRiaServer()
        {
            Cameras = new List<Camera>
            {
                new Camera { Name = "Lobby", Mac = "00-1A-2B-3C-4D-5E", Address = "127.0.0.1", Port = 8001, Online = true,
                             RtspUrl = "rtsp://127.0.0.1/8001/live/h264.sdp", VideoUrl = "http://127.0.0.1/8001/video.mjpg" },
                new Camera { Name = "Garage", Mac = "00-1A-2B-3C-4D-5F", Address = "127.0.0.1", Port = 8002, Online = false,
                             RtspUrl = "rtsp://127.0.0.1/8002/live/h264.sdp", VideoUrl = "http://127.0.0.1/8002/video.mjpg" },
            };
        }

        /// <summary>The server's camera table; a camera's Online flag may be changed while running.</summary>
        public List<Camera> Cameras { get; private set; }

        public void Start(IPAddress address, int[] ports)
        {
            foreach (var port in ports)
            {
                var listener = new HttpListener();
                listener.Prefixes.Add(string.Format("http://{0}:{1}/", address, port));
                listener.Start();
                m_listeners.Add(listener);
                new Thread(() => Serve(listener)) { IsBackground = true, Name = "PelvoRiaServer:" + port }.Start();
            }
        }

        private void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var mac = context.Request.QueryString["cam_mac"];
            List<Camera> cameras;
            lock (Cameras)
            {
                cameras = Cameras.Where(c => mac == null || Plain(c.Mac) == Plain(mac)).ToList();
            }
            string body = null;
            if (path == "/api/config/cams.json")
            {
                body = List(cameras.Select(c => string.Format(
                    "{{\"cam_name\":{0},\"group_name\":\"Default\",\"ipaddress\":{1},\"port\":{2},\"cam_mac\":{3},\"audio\":0,\"recording\":1}}",
                    Str(c.Name), Str(c.Address), c.Port, Str(c.Mac))));
            }
            else
            {
                var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                int port;
                if (parts.Length == 3 && int.TryParse(parts[0], out port) && parts[1] == "api" && parts[2] == "cams.json")
                {
                    body = List(cameras.Where(c => c.Port == port).Select(c => string.Format(
                        "{{\"cam_name\":{0},\"group_name\":\"Default\",\"cam_mac\":{1},\"online\":{2},\"ipaddr\":{3},\"rtsp_capable\":{4},\"rtsp_url\":{5},\"video_url\":{6}}}",
                        Str(c.Name), Str(c.Mac), c.Online ? "true" : "false", Str(c.Address), c.RtspUrl != null ? "true" : "false", Str(c.RtspUrl), Str(c.VideoUrl))));
                }
            }

            var bytes = Encoding.UTF8.GetBytes(body ?? "{\"error\":\"not found\"}");
            context.Response.StatusCode = body == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string List(IEnumerable<string> items)
        {
            return "{\"cams\":[" + string.Join(",", items) + "]}";
        }

        private static string Plain(string mac)
        {
            return mac.Replace("-", string.Empty).Replace(":", string.Empty).ToUpperInvariant();
        }

        private static string Str(string value)
        {
            return value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void Dispose()
        {
            foreach (var listener in m_listeners)
            {
                listener.Close();
            }
        }
    }
}
