// Stands in for the video encoders behind the unit-control service of 051's runs (that service is
// the driver host's, which is not here; stubs/UnitControl stands in for it and reaches this
// device): a plain HTTP device that hands out frames of any camera and takes PTZ commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices StreamEncoder PORT: on http://127.0.0.1:PORT/,
    /// GET frame?camera=ID answers the camera's next frame (a small picture-less frame: "FRAME",
    /// the camera, its number and time; header X-Frame-Time, UTC round-trip format);
    /// GET ptz?camera=ID&amp;command=N&amp;p1=..&amp;p2=..&amp;p3=.. moves the camera (pan by p1, tilt by p2,
    /// zoom by p3 as a number) and answers "pan tilt zoom"; each command is written to Log.
    /// Any other path is 404.
    /// </summary>
    public sealed class StreamEncoder : IDevice
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, long> m_frames = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, float[]> m_positions = new Dictionary<string, float[]>(StringComparer.OrdinalIgnoreCase);
        private HttpListener m_listener;

        public System.IO.TextWriter Log { get; set; } = Console.Out;

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://" + address + ":" + ports[0] + "/");
            m_listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "StreamEncoder" }.Start();
        }

        public void Dispose()
        {
            try { m_listener?.Close(); } catch (Exception) { }
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var camera = context.Request.QueryString["camera"] ?? string.Empty;
            var status = 200;
            byte[] body;
            switch (context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant())
            {
                case "frame":
                    long number;
                    lock (m_lock)
                    {
                        m_frames.TryGetValue(camera, out number);
                        m_frames[camera] = ++number;
                    }
                    var time = DateTime.UtcNow;
                    context.Response.AddHeader("X-Frame-Time", time.ToString("o", CultureInfo.InvariantCulture));
                    body = Encoding.ASCII.GetBytes("FRAME " + camera + " " + number + " " + time.ToString("o", CultureInfo.InvariantCulture));
                    break;
                case "ptz":
                    float[] position;
                    lock (m_lock)
                    {
                        if (!m_positions.TryGetValue(camera, out position))
                            m_positions[camera] = position = new float[3];
                        position[0] += Number(context, "p1");
                        position[1] += Number(context, "p2");
                        position[2] += Number(context, "p3");
                    }
                    Log.WriteLine("StreamEncoder: PTZ " + camera + " command " + context.Request.QueryString["command"] + " -> " + string.Join(" ", position));
                    body = Encoding.ASCII.GetBytes(string.Join(" ", Array.ConvertAll(position, p => p.ToString(CultureInfo.InvariantCulture))));
                    break;
                default:
                    status = 404;
                    body = new byte[0];
                    break;
            }
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }

        private static float Number(HttpListenerContext context, string name)
        {
            float value;
            return float.TryParse(context.Request.QueryString[name], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
