/*
 * Sends RTSP requests from the client over one TCP connection, opened on demand and reused while
 * the target host and port stay the same. BeginGetParam builds a GET_PARAMETER request and hands
 * it to SendAsync, and ToApm exposes that task as an IAsyncResult for EndGetParam. SendAsync holds
 * m_requestLock for the whole write and read, gets the stream from EnsureConnectedAsync, stamps
 * CSeq, User-Agent and optional Basic credentials, and waits for the answer with a timeout. Any
 * failure while talking closes the connection through CloseConnection, so the next request starts
 * on a fresh one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Net.Streaming.Rtsp.Header;

namespace Lantedor.Net.Streaming.Rtsp.Client
{
    /// <summary>
    /// The request side of the client over one kept-open TCP connection (TLS when a server
    /// certificate is set): GET_PARAMETER in the Begin/End pattern, Disconnect and Dispose.
    /// </summary>
    public partial class RtspClient
    {
        private const int DefaultTimeoutMilliseconds = 10000;

        /// <summary>
        /// Allows one request at a time, since answers are read in order from the shared stream and
        /// pair with requests only by arriving next.
        /// </summary>
        private readonly SemaphoreSlim m_requestLock = new SemaphoreSlim(1, 1);
        private readonly string m_userAgent;
        private readonly NetworkCredential m_credentials;
        private readonly IPEndPoint m_localEndPoint;
        private readonly int m_timeoutMilliseconds;
        private TcpClient m_connection;
        /// <summary>
        /// Holds the stream that requests are written to: the TCP stream itself, or the SslStream
        /// wrapped around it.
        /// </summary>
        private Stream m_stream;
        /// <summary>
        /// Holds the "host:port" the open connection goes to; it is null when none is open.
        /// </summary>
        private string m_connectedTo;
        private bool m_isDisposed;

        /// <param name="name">Names the client in logs; the User-Agent when <paramref name="userAgent"/> is null.</param>
        /// <param name="userAgent">The User-Agent header, or null.</param>
        /// <param name="credentials">Sent as Basic authorization when not null.</param>
        /// <param name="localEndPoint">The local address to connect from, or null for any.</param>
        /// <param name="timeoutMilliseconds">The connect and answer timeout; 0 or less means 10 s.</param>
        public RtspClient(string name, string userAgent, NetworkCredential credentials, IPEndPoint localEndPoint, int timeoutMilliseconds)
            : this(name)
        {
            m_userAgent = userAgent;
            m_credentials = credentials;
            m_localEndPoint = localEndPoint;
            // A timeout of 0 or less falls back to 10000 ms, while 3000 stays 3000.
            m_timeoutMilliseconds = timeoutMilliseconds > 0 ? timeoutMilliseconds : DefaultTimeoutMilliseconds;
        }

        /// <summary>
        /// The server's certificate (base 64 DER). When set, the connection is RTSP over TLS and
        /// the server must present exactly this certificate.
        /// </summary>
        public string ServerCertificate { get; set; }

        /// <summary>The client's certificate (base 64 DER or PKCS#12) offered during the TLS handshake, or null.</summary>
        public string ClientCertificate { get; set; }

        public IAsyncResult BeginGetParam(RtspUrl url, string session, string contentType, string body, List<RtspHeaderField> headers, AsyncCallback callback, object state)
        {
            var request = new RtspRequest("GET_PARAMETER", url.Uri);
            if (!string.IsNullOrEmpty(session))
            {
                request.Header.AddHeaderField(new RtspHeaderField("Session", session));
            }
            if (!string.IsNullOrEmpty(body))
            {
                request.Header.AddHeaderField(new RtspHeaderField("Content-Type", string.IsNullOrEmpty(contentType) ? "text/parameters" : contentType));
                // The Content-Type, "text/parameters" by default, is added only with a body, and
                // the body gets a closing CRLF.
                request.Body = body + "\r\n";
            }
            foreach (var header in headers ?? Enumerable.Empty<RtspHeaderField>())
            {
                request.Header.AddHeaderField(header);
            }
            return ToApm(SendAsync(url, request), callback, state);
        }

        public RtspRequestStatus EndGetParam(IAsyncResult asyncResult)
        {
            // Blocks until the request finishes and rethrows its failure unwrapped from the
            // AggregateException. The result must come from BeginGetParam.
            return ((Task<RtspRequestStatus>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>Closes the connection; the next request opens a new one.</summary>
        public void Disconnect()
        {
            // Taking the request lock first lets an in-flight request finish or time out before
            // its connection is closed.
            m_requestLock.Wait();
            try
            {
                CloseConnection();
            }
            finally
            {
                m_requestLock.Release();
            }
        }

        public void Dispose()
        {
            // Later calls do nothing. Once the flag is set, SendAsync throws
            // ObjectDisposedException.
            if (m_isDisposed) return;
            Disconnect();
            m_isDisposed = true;
        }

        private static IAsyncResult ToApm(Task<RtspRequestStatus> task, AsyncCallback callback, object state)
        {
            // The state passed here becomes the AsyncState of the returned task, as the Begin/End
            // pattern requires.
            var completion = new TaskCompletionSource<RtspRequestStatus>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted) completion.SetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.SetCanceled();
                else completion.SetResult(t.Result);
                // The callback runs after the task is completed, so it may call EndGetParam
                // without blocking.
                callback?.Invoke(completion.Task);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return completion.Task;
        }

        private async Task<RtspRequestStatus> SendAsync(RtspUrl url, RtspRequest request)
        {
            if (m_isDisposed) throw new ObjectDisposedException(GetType().Name);
            await m_requestLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var stream = await EnsureConnectedAsync(url).ConfigureAwait(false);
                // CSeq and the fixed headers are stamped here, inside the lock, so sequence
                // numbers go out in the order requests are sent.
                request.Header.AddHeaderField(new RtspHeaderField("CSeq", Interlocked.Increment(ref m_sequence).ToString()));
                request.Header.AddHeaderField(new RtspHeaderField("User-Agent", m_userAgent ?? Name));
                if (m_credentials != null)
                {
                    var basic = Convert.ToBase64String(Encoding.UTF8.GetBytes(m_credentials.UserName + ":" + m_credentials.Password));
                    request.Header.AddHeaderField(new RtspHeaderField("Authorization", "Basic " + basic));
                }
                var bytes = Encoding.UTF8.GetBytes(request.ToWireText());
                try
                {
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                    await stream.FlushAsync().ConfigureAwait(false);
                    var read = RtspResponse.ReadAsync(stream);
                    // With a 10000 ms timeout, an answer still missing after 10 s lets the delay
                    // task win, and TimeoutException is thrown.
                    if (await Task.WhenAny(read, Task.Delay(m_timeoutMilliseconds)).ConfigureAwait(false) != read)
                    {
                        throw new TimeoutException(string.Format("No RTSP answer from {0} within {1} ms.", url, m_timeoutMilliseconds));
                    }
                    var response = await read.ConfigureAwait(false);
                    return new RtspRequestStatus(response.StatusCode, response.ReasonPhrase) { Response = response };
                }
                catch
                {
                    // Closing after any failure keeps a late answer to this request from being
                    // read as the answer to the next.
                    CloseConnection();
                    throw;
                }
            }
            finally
            {
                m_requestLock.Release();
            }
        }

        private async Task<Stream> EnsureConnectedAsync(RtspUrl url)
        {
            var target = url.Uri.Host + ":" + url.Port;
            // The connection is reused only when the target matches and the socket still reports
            // connected. Moving from port 554 to 8554 on the same host opens a new connection.
            if (m_stream != null && m_connectedTo == target && m_connection.Connected)
            {
                return m_stream;
            }
            CloseConnection();

            var client = m_localEndPoint != null ? new TcpClient(m_localEndPoint) : new TcpClient();
            try
            {
                var connect = client.ConnectAsync(url.Uri.Host, url.Port);
                if (await Task.WhenAny(connect, Task.Delay(m_timeoutMilliseconds)).ConfigureAwait(false) != connect)
                {
                    throw new TimeoutException(string.Format("Could not connect to {0} within {1} ms.", target, m_timeoutMilliseconds));
                }
                await connect.ConfigureAwait(false);

                Stream stream = client.GetStream();
                if (!string.IsNullOrEmpty(ServerCertificate))
                {
                    var expected = Convert.FromBase64String(ServerCertificate);
                    // The handshake passes exactly when the server's raw DER bytes equal the
                    // configured certificate, whatever chain errors were reported.
                    var ssl = new SslStream(stream, false, (sender, certificate, chain, errors) => certificate != null && certificate.GetRawCertData().SequenceEqual(expected));
                    var clientCertificates = new X509CertificateCollection();
                    if (!string.IsNullOrEmpty(ClientCertificate))
                    {
                        clientCertificates.Add(new X509Certificate2(Convert.FromBase64String(ClientCertificate)));
                    }
                    // Uses TLS 1.2 only, with no revocation check, and passes the URL's host name
                    // as the target host.
                    await ssl.AuthenticateAsClientAsync(url.Uri.Host, clientCertificates, System.Security.Authentication.SslProtocols.Tls12, false).ConfigureAwait(false);
                    stream = ssl;
                }
                // The connection fields are set only after connecting and any handshake have
                // succeeded, so a failure leaves no connection open.
                m_connection = client;
                m_stream = stream;
                m_connectedTo = target;
                return stream;
            }
            catch
            {
                client.Close();
                throw;
            }
        }

        private void CloseConnection()
        {
            // Nulling the fields makes the next EnsureConnectedAsync open a new connection. Every
            // caller holds the request lock.
            m_stream?.Dispose();
            m_connection?.Close();
            m_stream = null;
            m_connection = null;
            m_connectedTo = null;
        }
    }
}
