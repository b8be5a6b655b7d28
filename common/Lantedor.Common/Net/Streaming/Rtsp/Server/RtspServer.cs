using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lantedor.Net.Streaming.Rtsp.Message.Authentication;

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    /// <summary>
    /// The platform's RTSP server: accepts clients on a TCP port (RTSPS with the named certificate
    /// when secure), reads their requests, checks their credentials (Digest or Basic, against the
    /// password provider) and security tokens when asked to, and hands each request to
    /// <see cref="MessageReceived"/>, whose sender is the <see cref="IRtspServerCallback"/> that answers it.
    /// </summary>
    public class RtspServer : IRtspServer
    {
        public enum IpVersion
        {
            IPv4Only,
            IPV4AndIPV6
        }

        private readonly TcpListener m_listener;
        private readonly X509Certificate2 m_certificate;
        private readonly IRtspSecurityTokenValidator m_tokenValidator;
        private readonly IPasswordProvider m_passwordProvider;
        private readonly int m_receiveBufferSize;
        private readonly int m_maximumConnections;
        private readonly List<RtspServerConnection> m_connections = new List<RtspServerConnection>();
        private bool m_disposed;

        /// <summary>
        /// The address servers listen on. The server process sets it; it stays on the loopback
        /// address unless set, so runs of this checkout serve this machine only.
        /// </summary>
        public static IPAddress ListenAddress { get; set; } = IPAddress.Loopback;

        /// <param name="port">The TCP port; 0 takes a free one (see <see cref="Port"/>).</param>
        /// <param name="name">The server's name, sent in the Server field and as the Digest realm.</param>
        /// <param name="sessionTimeout">Kept for the caller; sessions end with their connection here.</param>
        /// <param name="uriBuilder">Kept for the caller; request URLs are handed on as received.</param>
        /// <param name="secure">RTSPS: TLS with the certificate named next.</param>
        /// <param name="certificate">The thumbprint or subject name of the certificate in the machine's or user's store.</param>
        /// <param name="tokenValidator">When given, checks each request's security token before it is handed on.</param>
        /// <param name="passwordProvider">The users' passwords, when <see cref="IsAuthenticationEnabled"/>.</param>
        /// <param name="ipVersion">IPv4 only, or both (dual mode) when listening on all addresses.</param>
        /// <param name="receiveBufferSize">The socket receive buffer, or 0 for the system's.</param>
        /// <param name="maximumConnections">Connections kept at once, or -1 for no limit.</param>
        public RtspServer(int port, string name, TimeSpan sessionTimeout, object uriBuilder, bool secure, string certificate,
            IRtspSecurityTokenValidator tokenValidator, IPasswordProvider passwordProvider, IpVersion ipVersion, int receiveBufferSize, int maximumConnections)
        {
            Name = name;
            m_tokenValidator = tokenValidator;
            m_passwordProvider = passwordProvider;
            m_receiveBufferSize = receiveBufferSize;
            m_maximumConnections = maximumConnections;
            if (secure)
                m_certificate = FindCertificate(certificate);
            var address = ListenAddress;
            if (ipVersion == IpVersion.IPV4AndIPV6 && address.Equals(IPAddress.Any))
            {
                m_listener = new TcpListener(IPAddress.IPv6Any, port);
                m_listener.Server.DualMode = true;
            }
            else
            {
                m_listener = new TcpListener(address, port);
            }
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoopAsync);
        }

        public string Name { get; private set; }
        public int Port { get; private set; }
        public bool IsAuthenticationEnabled { get; set; }

        public event EventHandler<RtspMessageReceivedEventArgs> MessageReceived;

        /// <summary>The open connections with the sessions each has opened, one line a connection.</summary>
        public string GetSessionStatus()
        {
            List<RtspServerConnection> connections;
            lock (m_connections) connections = m_connections.ToList();
            var text = new System.Text.StringBuilder();
            text.AppendFormat("Connections: {0}\r\n", connections.Count);
            foreach (var connection in connections)
                text.AppendFormat("{0}: {1}\r\n", connection.RemoteEndPoint, string.Join(", ", connection.Sessions));
            return text.ToString();
        }
        public event EventHandler<RtspStreamEndArgs> StreamEnd;

        private static X509Certificate2 FindCertificate(string certificate)
        {
            foreach (var location in new[] { StoreLocation.LocalMachine, StoreLocation.CurrentUser })
            {
                var store = new X509Store(StoreName.My, location);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    var found = store.Certificates.Find(X509FindType.FindByThumbprint, certificate ?? string.Empty, false);
                    if (found.Count == 0) found = store.Certificates.Find(X509FindType.FindBySubjectName, certificate ?? string.Empty, false);
                    if (found.Count > 0) return found[0];
                }
                finally
                {
                    store.Close();
                }
            }
            throw new AuthenticationException("No certificate " + certificate + " in the certificate stores for RTSPS.");
        }

        private async Task AcceptLoopAsync()
        {
            while (!m_disposed)
            {
                TcpClient client;
                try
                {
                    client = await m_listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (m_disposed) return;
                    continue;
                }
                lock (m_connections)
                {
                    if (m_maximumConnections > 0 && m_connections.Count >= m_maximumConnections)
                    {
                        client.Close();
                        continue;
                    }
                }
                if (m_receiveBufferSize > 0) client.ReceiveBufferSize = m_receiveBufferSize;
                var unawaited = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            RtspServerConnection connection = null;
            try
            {
                System.IO.Stream stream = client.GetStream();
                if (m_certificate != null)
                {
                    var ssl = new SslStream(stream, false);
                    await ssl.AuthenticateAsServerAsync(m_certificate).ConfigureAwait(false);
                    stream = ssl;
                }
                connection = new RtspServerConnection(client, stream, Name);
                lock (m_connections) m_connections.Add(connection);
                RtspRequest request;
                while ((request = await RtspRequest.ReadAsync(stream).ConfigureAwait(false)) != null)
                {
                    request.ReceivedFrom = connection.RemoteEndPoint;
                    connection.NoteSession(request.Header.Session);
                    var args = new RtspMessageReceivedEventArgs(request, connection);
                    if (!Admit(connection, request, args)) continue;
                    var handler = MessageReceived;
                    if (handler == null)
                        connection.SendResponse(args, RtspResponseStatusCodes.NotImplemented);
                    else
                        handler(connection, args);
                }
            }
            catch (Exception) when (m_disposed || connection == null || connection.IsClosed)
            {
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.IO.InvalidDataException)
            {
            }
            finally
            {
                client.Close();
                if (connection != null)
                {
                    connection.Close();
                    lock (m_connections) m_connections.Remove(connection);
                    foreach (var session in connection.Sessions)
                        StreamEnd?.Invoke(this, new RtspStreamEndArgs(session));
                }
            }
        }

        /// <summary>Answers 401 (with a Digest challenge) to a request whose credentials or token do not pass.</summary>
        private bool Admit(RtspServerConnection connection, RtspRequest request, RtspMessageReceivedEventArgs args)
        {
            if (IsAuthenticationEnabled && m_passwordProvider != null)
            {
                var authorization = request.Header.GetHeaderField(Header.RtspHeaderAuthorization.HeaderName) as Header.RtspHeaderAuthorization;
                string password;
                if (authorization == null || authorization.Username == null
                    || !m_passwordProvider.GetPassword(authorization.Username, out password)
                    || !authorization.Verify(request.Method, password, connection.Nonce))
                {
                    var challenge = new RtspResponse(RtspResponseStatusCodes.Unauthorized);
                    challenge.Header.AddHeaderField(new Header.RtspHeaderField("WWW-Authenticate",
                        "Digest realm=\"" + Name + "\", nonce=\"" + connection.Nonce + "\""));
                    connection.SendResponse(args, challenge);
                    return false;
                }
            }
            if (m_tokenValidator != null)
            {
                var result = m_tokenValidator.ValidateSecurityToken(request);
                if (result == null || !result.Success)
                {
                    connection.SendResponse(args, RtspResponseStatusCodes.Unauthorized);
                    return false;
                }
            }
            return true;
        }

        public void Dispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            m_listener.Stop();
            List<RtspServerConnection> connections;
            lock (m_connections) connections = m_connections.ToList();
            foreach (var connection in connections) connection.Close();
        }
    }
}
