/*
 * Runs a minimal HTTPS server on loopback, on a port the OS picks, for client tests. The
 * constructor loads the certificate and replaces the process-wide ServicePointManager callback so
 * the client accepts only this certificate. It forces TLS 1.2, starts the listener and starts a
 * background accept loop. Each accepted connection is answered on the thread pool: a TLS
 * handshake, then the request line is read and its path is recorded in Requests, and the reply is
 * that path's Tiles entry or a 404. Tests fill Tiles before the client asks and read Requests
 * afterwards. Dispose stops the listener, which ends the accept loop, and puts the previous
 * callback back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Tests.ClientLibraries
{
    /// <summary>
    /// A plain stand-in of a map server's tile service on 127.0.0.1 over HTTPS (its certificate in Data/tiles.pfx):
    /// it answers GET of the tiles it holds by path, 404 for the others, and counts what it was asked.
    /// </summary>
    sealed class TileServerStandIn : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port; Address reads the chosen one from LocalEndpoint
        /// once Start has run.
        /// </summary>
        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly X509Certificate2 m_certificate;
        /// <summary>
        /// The callback is static on ServicePointManager and covers every request in the process,
        /// so the earlier one is kept for Dispose to restore.
        /// </summary>
        private readonly RemoteCertificateValidationCallback m_previousValidation;
        private readonly Thread m_thread;

        public TileServerStandIn()
        {
            m_certificate = new X509Certificate2(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientLibraries", "Data", "tiles.pfx")), "test", X509KeyStorageFlags.Exportable);
            // The client trusts this stand-in's certificate, and no other, for the test's length.
            m_previousValidation = ServicePointManager.ServerCertificateValidationCallback;
            // GetCertHashString compares SHA-1 thumbprints, so only this exact certificate passes
            // and a null one is refused; chain and errors are not consulted, so the hash match
            // alone decides.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate != null && certificate.GetCertHashString() == m_certificate.GetCertHashString();
            // The client side is held to TLS 1.2, the only protocol AuthenticateAsServer accepts
            // in Answer.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true };
            m_thread.Start();
        }

        /// <summary>The server as the map's server list names it (host and port).</summary>
        public string Address => "127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port;

        /// <summary>
        /// Keyed by the request-target exactly as the request line carries it, query string
        /// included. It is concurrent because tests may add tiles while pool threads read them.
        /// </summary>
        public ConcurrentDictionary<string, byte[]> Tiles { get; } = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// Every path asked for, in arrival order across connections, including those answered 404;
        /// a failed handshake records nothing.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        private void Serve()
        {
            // Leaves only when AcceptTcpClient throws, which m_listener.Stop in Dispose causes.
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
                // The client is declared inside the loop, so each work item captures its own
                // connection; a slow client never holds up the next accept.
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                // Any failure, such as a refused handshake or a client that hangs up, is
                // swallowed, so it only ends this connection and the using blocks close it.
                try
                {
                    // No client certificate is asked for, only TLS 1.2 is allowed, and revocation
                    // is not checked.
                    ssl.AuthenticateAsServer(m_certificate, false, SslProtocols.Tls12, false);
                    var reader = new StreamReader(ssl, Encoding.ASCII);
                    string requestLine = reader.ReadLine() ?? string.Empty;
                    // Header lines are read and thrown away up to the blank line; the method is
                    // not checked and any request body is left unread.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    // "GET /t/1.png HTTP/1.1" splits into three parts, giving the path "/t/1.png".
                    // An empty line gives the path "", which is recorded and answered 404 unless
                    // "" is a key.
                    string[] parts = requestLine.Split(' ');
                    string path = parts.Length > 1 ? parts[1] : string.Empty;
                    Requests.Enqueue(path);
                    byte[] body;
                    string status = Tiles.TryGetValue(path, out body) ? "200 OK" : "404 Not Found";
                    body = body ?? new byte[0];
                    // Content-Length is 0 for a 404. Connection: close matches the single request
                    // served per connection.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: image/png\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    ssl.Write(head, 0, head.Length);
                    ssl.Write(body, 0, body.Length);
                    ssl.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            // Closing the listening socket makes the blocked AcceptTcpClient throw, so Serve
            // returns; connections already accepted finish on their own.
            m_listener.Stop();
            ServicePointManager.ServerCertificateValidationCallback = m_previousValidation;
        }
    }
}
