// Stands in for a "Caldaro" network video recorder (driver 021_CaldaRoUnitDriver through its SDK
// 018_GarvoNo): the TCP text protocol of its video-equipment port (system info, video ports,
// network adapters, PING), one live-video port per input (addUDPClient, getParams), one PTZ port
// per PTZ input, and the storage manager (recording query, protection, remote copy that pushes a
// small recording to the client's listener). Not the vendor's firmware: only what the jobs use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices CaldaRoRecorder [CONTROLPORT [STORAGEPORT [PTZBASE [VIDEOBASE]]]]: the ports the
    /// SDK fixes are 4001 (video equipment), 11001 (storage manager) and 8000+n (PTZ of input n);
    /// the live-video port of input n (VIDEOBASE+n, 5000+n unless given) is the one the recorder
    /// reports. Two inputs, "Camera 1" (with PTZ) and "Camera 2" (without), each with one hour of
    /// recording at 25 fps from 2024-01-01 10:00 UTC. Every reply is "OK key=value, ..." in one write.
    /// </summary>
    public sealed class CaldaRoRecorder : IDevice
    {
        public const int ControlPort = 4001;
        public const int StoragePort = 11001;
        public const int PtzBase = 8000;

        private static readonly DateTime BaseTime = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly object m_lock = new object();
        private readonly List<TcpListener> m_listeners = new List<TcpListener>();
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private readonly List<string> m_requests = new List<string>();
        private volatile bool m_stopped;

        public CaldaRoRecorder()
        {
            ModelName = "Caldaro NVR";
            Inputs = new List<Input>
            {
                new Input { Name = "Camera 1", HasPtz = true, Format = "PAL" },
                new Input { Name = "Camera 2", HasPtz = false, Format = "NTSC" },
            };
            var start = new DateTime(2024, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            foreach (var input in Inputs)
            {
                input.Recordings.Add(new Span { Start = start, End = start.AddHours(1), Fps = 25 });
            }
        }

        public sealed class Input
        {
            public string Name;
            public bool HasPtz;
            public string Format;
            public int VideoPort;
            public List<Span> Recordings = new List<Span>();
            public List<Span> Protected = new List<Span>();
            /// <summary>Where live video goes while a client holds the video session (null when stopped).</summary>
            public IPEndPoint Destination;
        }

        public sealed class Span
        {
            public DateTime Start;
            public DateTime End;
            public int Fps;
        }

        public string ModelName { get; set; }
        public List<Input> Inputs { get; private set; }

        /// <summary>Where each request is written (standard output unless set).</summary>
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>Every command line received, prefixed by the service ("control", "ptz1", ...).</summary>
        public string[] Requests { get { lock (m_lock) { return m_requests.ToArray(); } } }

        public void Start(IPAddress address, int[] ports)
        {
            int control = ports.Length > 0 ? ports[0] : ControlPort;
            int storage = ports.Length > 1 ? ports[1] : StoragePort;
            int ptzBase = ports.Length > 2 ? ports[2] : PtzBase;
            int videoBase = ports.Length > 3 ? ports[3] : 5000;
            Listen(address, control, "control", ControlReply);
            Listen(address, storage, "storage", StorageReply);
            for (int n = 1; n <= Inputs.Count; n++)
            {
                var input = Inputs[n - 1];
                input.VideoPort = videoBase + n;
                Listen(address, input.VideoPort, "video" + n, (line, client) => VideoReply(input, line, client));
                if (input.HasPtz)
                {
                    Listen(address, ptzBase + n, "ptz" + n, PtzReply);
                }
            }
        }

        public void Dispose()
        {
            m_stopped = true;
            lock (m_lock)
            {
                foreach (var listener in m_listeners) listener.Stop();
                foreach (var client in m_clients) client.Close();
                foreach (var input in Inputs) input.Destination = null;
            }
        }

        private void Listen(IPAddress address, int port, string service, Func<string, TcpClient, string> reply)
        {
            var listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            lock (m_lock) { m_listeners.Add(listener); }
            new Thread(() =>
            {
                while (!m_stopped)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    lock (m_lock) { m_clients.Add(client); }
                    new Thread(() => Serve(client, service, reply)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client, string service, Func<string, TcpClient, string> reply)
        {
            var buffer = new byte[65536];
            var pending = new StringBuilder();
            try
            {
                var stream = client.GetStream();
                int read;
                while (!m_stopped && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    int end;
                    while ((end = pending.ToString().IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                    {
                        var line = pending.ToString(0, end);
                        pending.Remove(0, end + 2);
                        if (line != "PING")
                        {
                            lock (m_lock) { m_requests.Add(service + " " + line); }
                            Log.WriteLine("CaldaRoRecorder " + service + ": " + line);
                        }
                        var answer = line == "PING" ? "PONG\r\n" : reply(line, client) + "\r\n";
                        var bytes = Encoding.ASCII.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                client.Close();
                lock (m_lock)
                {
                    m_clients.Remove(client);
                    // A live-video session ends with its connection: the stream stops.
                    foreach (var input in Inputs.Where(i => i.Destination != null && service == "video" + (Inputs.IndexOf(i) + 1)))
                    {
                        input.Destination = null;
                    }
                }
            }
        }

        private static Dictionary<string, string> Args(string line)
        {
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(line, "(\\w+)=(\"[^\"]*\"|[^,)]*)"))
            {
                args[m.Groups[1].Value] = m.Groups[2].Value.Trim().Trim('"');
            }
            return args;
        }

        private static string Verb(string line)
        {
            int paren = line.IndexOf('(');
            return paren < 0 ? line : line.Substring(0, paren);
        }

        private static long ToLong(DateTime time) { return (time.ToUniversalTime() - BaseTime).Ticks / 10; }
        private static DateTime ToTime(string value) { return BaseTime.AddTicks(long.Parse(value) * 10); }

        private string ControlReply(string line, TcpClient client)
        {
            switch (Verb(line))
            {
                case "getSystemInfos":
                    // The serial number and software revision are fixed values here, the same for
                    // every instance, not read from any hardware.
                    return "OK szModelName=\"" + ModelName + "\", szSerialNumber=\"CR-0001\", szSoftwareRevision=\"3.1.0\"";
                case "readVideoPortsStats":
                {
                    var items = new List<string> { "nVideoPortCount=" + Inputs.Count };
                    for (int n = 1; n <= Inputs.Count; n++)
                    {
                        var input = Inputs[n - 1];
                        items.Add("vpLabel[" + n + "]=\"" + input.Name + "\"");
                        items.Add("vpDirection[" + n + "]=\"INPUT\"");
                        items.Add("vpActiveInput[" + n + "]=1");
                        items.Add("vpVideoFormat[" + n + "]=\"" + input.Format + "\"");
                        items.Add("vpImageSize[" + n + "]=\"4CIF\"");
                        items.Add("vpPortNumber[" + n + "]=" + n);
                        items.Add("vpSlotNumber[" + n + "]=1");
                        items.Add("vpTcpPort[" + n + "]=" + input.VideoPort);
                    }
                    return "OK " + string.Join(", ", items);
                }
                case "getNetworkAdapterInfos":
                {
                    var local = ((IPEndPoint)client.Client.LocalEndPoint).Address;
                    // The MAC address is fixed, and the gateway reported is simply the address
                    // this connection arrived on, not a configured network gateway.
                    return "OK networkAdapterCount=1, name[0]=\"eth0\", ipAddress[0]=\"" + local + "\", macAddress[0]=\"00:1B:2C:3D:4E:5F\", subnetMask[0]=\"255.0.0.0\", gateway[0]=\"" + local + "\"";
                }
            }
            return "ERROR unknown command";
        }

        private string VideoReply(Input input, string line, TcpClient client)
        {
            var args = Args(line);
            switch (Verb(line))
            {
                case "addUDPClient":
                {
                    IPAddress ip;
                    int port;
                    if (!IPAddress.TryParse(args["ip"], out ip) || !int.TryParse(args["port"], out port))
                    {
                        return "ERROR bad destination";
                    }
                    var destination = new IPEndPoint(ip, port);
                    lock (m_lock) { input.Destination = destination; }
                    new Thread(() => SendLive(input, destination)) { IsBackground = true }.Start();
                    return "OK SessionId=" + (Inputs.IndexOf(input) + 1) + ", Channel=" + (Inputs.IndexOf(input) + 1) + ", ProtocolVersion=VW_SP30, MaxFrameSize=50000, Type=\"H264\"";
                }
                case "getParams":
                    return "OK Fps=25, VidX=704, VidY=576, Compression=\"H264\", Description=\"<?xml version=1.0?><BITMAPINFOHEADER>"
                        + "<biSize>40</biSize><biWidth>704</biWidth><biHeight>576</biHeight><biPlanes>1</biPlanes><biBitCount>24</biBitCount>"
                        + "<biCompression>875967048</biCompression><biSizeImage>0</biSizeImage><biXPelsPerMeter>0</biXPelsPerMeter>"
                        + "<biYPelsPerMeter>0</biYPelsPerMeter><biClrUsed>0</biClrUsed><biClrImportant>0</biClrImportant></BITMAPINFOHEADER>\"";
            }
            return "ERROR unknown command";
        }

        /// <summary>A small datagram every 200 ms while the session that asked for it stays open.</summary>
        private void SendLive(Input input, IPEndPoint destination)
        {
            using (var udp = new UdpClient())
            {
                int sequence = 0;
                while (!m_stopped && input.Destination == destination)
                {
                    // Each datagram is a short ASCII text line with the input name and a counter,
                    // not encoded video as a real recorder's live stream would carry.
                    var payload = Encoding.ASCII.GetBytes("CALDARO " + input.Name + " frame " + sequence++);
                    try { udp.Send(payload, payload.Length, destination); } catch (Exception) { }
                    Thread.Sleep(200);
                }
            }
        }

        private string PtzReply(string line, TcpClient client)
        {
            switch (Verb(line))
            {
                case "moveCam":
                case "home":
                case "showPrepos":
                case "setPrepos":
                case "focus":
                case "iris":
                case "focusAuto":
                case "irisAuto":
                    return "OK =0";
            }
            return "ERROR unknown command";
        }

        private string StorageReply(string line, TcpClient client)
        {
            var args = Args(line);
            switch (Verb(line))
            {
                case "rpc_dbQuery":
                {
                    var source = args["StorageQuery_StorageQuery__SourceName"];
                    long startArg = long.Parse(args["StorageQuery_StorageQuery__StartDate"]);
                    long endArg = long.Parse(args["StorageQuery_StorageQuery__EndDate"]);
                    var start = startArg <= 0 ? DateTime.MinValue : ToTime(startArg.ToString());
                    var end = endArg < 0 ? DateTime.MaxValue : ToTime(endArg.ToString());
                    var items = new List<string>();
                    int count = 0;
                    lock (m_lock)
                    {
                        foreach (var input in Inputs.Where(i => source == "*" || i.Name == source))
                        {
                            foreach (var span in input.Recordings.Where(s => s.End > start && s.Start < end))
                            {
                                items.AddRange(SpanItems("StorageSearchResultSet_StorageSearchResultSet__", "", input.Name, span));
                                count++;
                            }
                        }
                    }
                    items.Add("StorageSearchResultSet_StorageSearchResultSet__size=" + count);
                    return "OK " + string.Join(", ", items);
                }
                case "rpc_getProtectedLog":
                {
                    var input = Inputs.FirstOrDefault(i => i.Name == args["SourceName"]);
                    if (input == null) return "ERROR unknown source";
                    var items = new List<string>();
                    lock (m_lock)
                    {
                        foreach (var span in input.Protected.Where(s => s.Fps.ToString() == args["Fps"]))
                        {
                            items.AddRange(SpanItems("ProtectedLog_ProtectedLog__", "Protected", input.Name, span));
                        }
                        items.Add("ProtectedLog_ProtectedLog__size=" + input.Protected.Count(s => s.Fps.ToString() == args["Fps"]));
                    }
                    return "OK " + string.Join(", ", items);
                }
                case "rpc_protect":
                {
                    var input = Inputs.FirstOrDefault(i => i.Name == args["SourceName"]);
                    if (input == null) return "ERROR unknown source";
                    var span = new Span { Start = ToTime(args["TsProtectedStart"]), End = ToTime(args["TsProtectedEnd"]), Fps = int.Parse(args["Fps"]) };
                    lock (m_lock) { input.Protected.Add(span); }
                    return "OK protected=1";
                }
                case "rpc_unprotect":
                {
                    var input = Inputs.FirstOrDefault(i => i.Name == args["SourceName"]);
                    if (input == null) return "ERROR unknown source";
                    var start = ToTime(args["TsProtectedStart"]);
                    var end = ToTime(args["TsProtectedEnd"]);
                    lock (m_lock) { input.Protected.RemoveAll(s => s.Start < end && s.End > start); }
                    return "OK unprotected=1";
                }
                case "rpc_remoteCopy":
                {
                    var input = Inputs.FirstOrDefault(i => i.Name == args["SourceName"]);
                    if (input == null) return "ERROR unknown source";
                    var start = ToTime(args["TsBackupStartDate"]);
                    var end = ToTime(args["TsBackupEndDate"]);
                    var target = new IPEndPoint(((IPEndPoint)client.Client.RemoteEndPoint).Address, int.Parse(args["BackupPort"]));
                    PushRecording(target, start, end);
                    return "OK copied=1";
                }
            }
            return "ERROR unknown command";
        }

        private static IEnumerable<string> SpanItems(string prefix, string datePrefix, string source, Span span)
        {
            yield return prefix + "SourceName=\"" + source + "\"";
            yield return prefix + "DataType=\"video\"";
            yield return prefix + datePrefix + "StartDate=" + ToLong(span.Start);
            yield return prefix + datePrefix + "EndDate=" + ToLong(span.End);
            yield return prefix + "FPS=" + span.Fps;
        }

        /// <summary>
        /// Connects to the client's listener and writes one frame a second of the range (a 24-byte
        /// header: timestamp in microseconds since 1601, sequence number, data size; then the data),
        /// ends with an all-zero header and closes.
        /// </summary>
        private void PushRecording(IPEndPoint target, DateTime start, DateTime end)
        {
            using (var push = new TcpClient())
            {
                push.Connect(target);
                var stream = push.GetStream();
                int sequence = 1;
                for (var time = start; time < end; time = time.AddSeconds(1))
                {
                    // The pushed recording is one ASCII text line per second of the range, built
                    // from the counter and time, not stored video read from a disk.
                    var data = Encoding.ASCII.GetBytes("frame " + sequence + " at " + time.ToString("o"));
                    var header = new byte[24];
                    BitConverter.GetBytes(ToLong(time)).CopyTo(header, 0);
                    BitConverter.GetBytes(sequence++).CopyTo(header, 8);
                    BitConverter.GetBytes(data.Length).CopyTo(header, 12);
                    stream.Write(header, 0, header.Length);
                    stream.Write(data, 0, data.Length);
                }
                stream.Write(new byte[24], 0, 24);
                stream.Flush();
            }
            // The client writes what it received to its file before it reads this reply.
            Thread.Sleep(300);
        }
    }
}
