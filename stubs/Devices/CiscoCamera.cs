// Stands in for a Cisco 4500-series H.264 camera's HTTP XML API (driver 014_CiscoUnitDriver): not
// the vendor's firmware, only the pages the driver's jobs ask for, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices CiscoCamera PORT: answers System.xml (login gives a session ID, logout ends it) and
    /// DeviceBasicInfo.xml (the MAC address and the rest of the device info, for an open session).
    /// A wrong user name or password, or an unknown session, is refused with HTTP 401. Replies carry
    /// only the headers Content-Type, Content-Length and Connection.
    /// </summary>
    public sealed class CiscoCamera : IDevice
    {
        private readonly object m_lock = new object();
        private readonly HashSet<string> m_sessions = new HashSet<string>();
        private readonly List<string> m_requests = new List<string>();
        private TcpListener m_listener;

        public string UserName { get; set; } = "admin";
        public string Password { get; set; } = "cisco";
        public string MacAddress { get; set; } = "00:1B:D5:45:00:14";
        public string Model { get; set; } = "CIVS-IPC-4500";

        /// <summary>The port the camera listens on (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>Session IDs logged in and not yet logged out.</summary>
        public string[] OpenSessions
        {
            get { lock (m_lock) { return m_sessions.ToArray(); } }
        }

        /// <summary>Every request line's path and query, in the order received.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "CiscoCamera" }.Start();
        }

        public void Dispose()
        {
            m_listener?.Stop();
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
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // Only the request line is used, so the HTTP method is ignored and a POST gets
                    // the same answer as a GET. The headers are read and dropped, and any request
                    // body is never read, unlike an HTTP/1.1 server, which reads a body of
                    // Content-Length bytes.
                    var requestLine = reader.ReadLine();
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                    }
                    if (requestLine == null)
                    {
                        return;
                    }
                    var target = requestLine.Split(' ')[1];
                    int status;
                    var body = Answer(target, out status);
                    var bytes = Encoding.ASCII.GetBytes(body);
                    // Each connection gets exactly one reply and is then closed with Connection:
                    // close, whatever the client asked for. HTTP/1.1 otherwise keeps a connection
                    // open for further requests by default.
                    var head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: text/xml\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                        status, status == 200 ? "OK" : status == 401 ? "Unauthorized" : "Not Found", bytes.Length);
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        private string Answer(string target, out int status)
        {
            var q = target.IndexOf('?');
            var path = (q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            var query = (q < 0 ? string.Empty : target.Substring(q + 1))
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(kv => kv.Split(new[] { '=' }, 2))
                .GroupBy(kv => Uri.UnescapeDataString(kv[0]))
                .ToDictionary(g => g.Key, g => g.First().Length > 1 ? Uri.UnescapeDataString(g.First()[1]) : string.Empty);
            Func<string, string> get = name => query.TryGetValue(name, out var value) ? value : null;

            lock (m_lock)
            {
                m_requests.Add(target);
                Console.WriteLine("CiscoCamera: GET " + target);
                status = 200;
                if (path == "System.xml" && get("action") == "login")
                {
                    if (get("userName") != UserName || get("password") != Password)
                    {
                        status = 401;
                        return Status("/" + path, 401, "Unauthorized");
                    }
                    var sessionId = Guid.NewGuid().ToString("N").Substring(0, 16);
                    m_sessions.Add(sessionId);
                    return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<System version=\"1.0\">\n  <sessionID>" + sessionId + "</sessionID>\n</System>\n";
                }
                var session = get("sessionID");
                if ((path == "System.xml" && get("action") == "logout") || (path == "DeviceBasicInfo.xml" && get("action") == "get"))
                {
                    if (session == null || !m_sessions.Contains(session))
                    {
                        status = 401;
                        return Status("/" + path, 401, "Invalid session");
                    }
                    if (path == "System.xml")
                    {
                        m_sessions.Remove(session);
                        return Status("/" + path, 0, "OK");
                    }
                    return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<DeviceBasicInfo version=\"1.0\">\n" +
                           "  <deviceName>Lobby camera</deviceName>\n  <deviceID>1</deviceID>\n" +
                           "  <model>" + Model + "</model>\n  <macAddress>" + MacAddress + "</macAddress>\n" +
                           "  <firmwareVersion>2.0.0</firmwareVersion>\n  <hardwareVersion>1.0</hardwareVersion>\n</DeviceBasicInfo>\n";
                }
                status = 404;
                return Status("/" + path, 404, "Not Found");
            }
        }

        private static string Status(string requestUrl, int code, string text)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ResponseStatus version=\"1.0\">\n  <requestURL>" + requestUrl +
                   "</requestURL>\n  <statusCode>" + code + "</statusCode>\n  <statusString>" + text + "</statusString>\n</ResponseStatus>\n";
        }
    }
}
