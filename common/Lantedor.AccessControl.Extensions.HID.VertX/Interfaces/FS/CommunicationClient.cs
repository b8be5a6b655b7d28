/*
 * Talks to a controller over one TCP connection. ConnectVertXAsync opens the connection, starts a
 * background read loop and logs in. Each request goes through RequestAsync, which allows one
 * request at a time, writes it, and waits for the read loop to fill the single pending reply slot.
 * The read loop parses every incoming frame: it completes the slot with a body or a refusal, or
 * raises Alarm. A read failure, a reply timeout or a failed ping calls Close, which fails the
 * pending request and raises Disconnected once. After a close every request throws, so the
 * instance cannot be reused.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>
    /// The command channel to a controller over TCP. A request is one header line ("LOGIN user
    /// password", "GET path", "PUT path length" followed by the bytes, "DEL path", "PING",
    /// "REBOOT"); the controller answers each in turn with "OK length" and that many bytes, or
    /// "ERR reason". Between answers it may push "ALARM length" and the alarm's text, raised as
    /// <see cref="Alarm"/>. One request is outstanding at a time.
    /// </summary>
    internal sealed class CommunicationClient : ICommunicationClient
    {
        /// <summary>
        /// Running out of this time closes the whole connection, not just the request that timed
        /// out.
        /// </summary>
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Pings go through the normal request path, so a ping waits behind any outstanding
        /// request.
        /// </summary>
        private static readonly TimeSpan WatchDogInterval = TimeSpan.FromSeconds(5);

        private readonly ConnectionParams m_parameters;
        /// <summary>
        /// Requests are serialized because answers are matched to requests only by their order, and
        /// m_reply holds a single pending reply.
        /// </summary>
        private readonly SemaphoreSlim m_requestLock = new SemaphoreSlim(1, 1);
        private readonly object m_replyLock = new object();
        /// <summary>
        /// RequestAsync sets this slot, and the read loop or a closing path takes it, always under
        /// m_replyLock; it is null when no request is waiting.
        /// </summary>
        private TaskCompletionSource<byte[]> m_reply;
        private TcpClient m_tcp;
        private Stream m_stream;
        /// <summary>
        /// Swapped atomically, so starting a new watchdog cancels the old one and at most one ping
        /// loop runs.
        /// </summary>
        private CancellationTokenSource m_watchDog;
        /// <summary>
        /// 0 while open and 1 once closed or disposed; the atomic exchange on it lets teardown run
        /// only once.
        /// </summary>
        private int m_closed;

        public CommunicationClient(ConnectionParams parameters)
        {
            m_parameters = parameters;
        }

        public IPEndPoint LocalEndPoint { get; private set; }

        public PhysicalAddress MacAddress { get; private set; }

        public event EventHandler<EventArgs<Alarm>> Alarm;

        public event EventHandler<EventArgs<string>> Disconnected;

        public async Task ConnectVertXAsync(CancellationToken token)
        {
            Trace("Connecting to " + m_parameters.EndPoint);
            m_tcp = new TcpClient(m_parameters.EndPoint.AddressFamily);
            // Cancellation closes the socket, because ConnectAsync here takes no token; the
            // resulting failure is rethrown as OperationCanceledException.
            using (token.Register(() => m_tcp.Close()))
            {
                try
                {
                    await m_tcp.ConnectAsync(m_parameters.EndPoint.Address, m_parameters.EndPoint.Port).ConfigureAwait(false);
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    throw new OperationCanceledException(token);
                }
            }
            m_stream = m_tcp.GetStream();
            LocalEndPoint = (IPEndPoint)m_tcp.Client.LocalEndPoint;
            // The read loop must run before LOGIN is sent, since only it completes replies; it is
            // not awaited and ends by calling Close.
            Task.Run(ReadLoop);

            var credential = m_parameters.Credential;
            var mac = Encoding.ASCII.GetString(await RequestAsync("LOGIN " + credential.UserName + " " + credential.Password, null, token).ConfigureAwait(false));
            // The LOGIN answer is the controller's MAC address as text; colons become hyphens and
            // letters become upper case, the form PhysicalAddress.Parse accepts. A refused login
            // throws before MacAddress is set.
            MacAddress = PhysicalAddress.Parse(mac.Trim().Replace(':', '-').ToUpperInvariant());
            Trace("Connected to " + mac);
        }

        public Task StartWatchDogAsync(CancellationToken token)
        {
            var watchDog = new CancellationTokenSource();
            Interlocked.Exchange(ref m_watchDog, watchDog)?.Cancel();
            Task.Run(async () =>
            {
                while (!watchDog.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(WatchDogInterval, watchDog.Token).ConfigureAwait(false);
                        // A ping that fails or times out closes the connection; a cancellation
                        // only ends the loop.
                        await RequestAsync("PING", null, watchDog.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        Close("Watchdog: " + ex.Message);
                        return;
                    }
                }
            });
            // Returns at once; the loop keeps running until it is stopped or replaced, or the
            // client is disposed or closed, because Close also cancels it.
            return Task.FromResult(true);
        }

        public Task StopWatchDogAsync(CancellationToken token)
        {
            Interlocked.Exchange(ref m_watchDog, null)?.Cancel();
            return Task.FromResult(true);
        }

        public bool DownloadFile(string remotePath, string localPath)
        {
            DownloadFileAsync(remotePath, localPath, CancellationToken.None).GetAwaiter().GetResult();
            return true;
        }

        /// <summary>Throws when the controller has no such file.</summary>
        public async Task DownloadFileAsync(string remotePath, string localPath, CancellationToken token)
        {
            // The local file is written only after the whole body has arrived, and an existing
            // file is overwritten.
            var content = await RequestAsync("GET " + remotePath, null, token).ConfigureAwait(false);
            File.WriteAllBytes(localPath, content);
        }

        public bool UploadFile(string remotePath, string localPath)
        {
            return UploadFileAsync(remotePath, localPath, CancellationToken.None).GetAwaiter().GetResult();
        }

        public Task<bool> UploadFileAsync(string remotePath, string localPath, CancellationToken token)
        {
            return PutAsync(remotePath, File.ReadAllBytes(localPath), token);
        }

        public bool UploadFileStream(string remotePath, Stream localFile)
        {
            // The whole stream is buffered in memory first, because the PUT header must carry the
            // byte length before the body.
            var content = new MemoryStream();
            localFile.CopyTo(content);
            return PutAsync(remotePath, content.ToArray(), CancellationToken.None).GetAwaiter().GetResult();
        }

        public bool DeleteFile(string remotePath)
        {
            // A refusal gives false, but timeouts and connection failures still throw.
            return Answered(RequestAsync("DEL " + remotePath, null, CancellationToken.None));
        }

        public void RebootUnit()
        {
            // Waits for the controller's answer before returning; a refusal throws.
            RequestAsync("REBOOT", null, CancellationToken.None).GetAwaiter().GetResult();
        }

        public string SendVertXCommand(string command)
        {
            return Encoding.ASCII.GetString(RequestAsync("VX " + command, null, CancellationToken.None).GetAwaiter().GetResult());
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref m_watchDog, null)?.Cancel();
            // Marking the client closed first makes the read loop's later Close return early, so
            // disposing raises no Disconnected; the pending request fails with
            // ObjectDisposedException.
            if (Interlocked.Exchange(ref m_closed, 1) == 0)
                m_tcp?.Close();
            FailPendingReply(new ObjectDisposedException(GetType().Name));
        }

        public override string ToString()
        {
            return "VertX " + m_parameters.EndPoint + (MacAddress == null ? "" : " " + MacAddress);
        }

        /// <summary>A refusal ("ERR") of the controller gives false; a broken connection throws.</summary>
        private async Task<bool> PutAsync(string remotePath, byte[] content, CancellationToken token)
        {
            // The header carries the body length so the controller knows how many bytes follow;
            // for example, a 1024-byte file sends "PUT path 1024" and then 1024 bytes.
            var request = RequestAsync("PUT " + remotePath + " " + content.Length, content, token);
            try
            {
                await request.ConfigureAwait(false);
                return true;
            }
            catch (RefusedException ex)
            {
                Trace("PUT " + remotePath + " refused: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Blocks until the request ends; only a refusal is turned into false.
        /// </summary>
        private bool Answered(Task<byte[]> request)
        {
            try
            {
                request.GetAwaiter().GetResult();
                return true;
            }
            catch (RefusedException ex)
            {
                Trace(ex.Message);
                return false;
            }
        }

        private async Task<byte[]> RequestAsync(string header, byte[] body, CancellationToken token)
        {
            // Checked before taking the lock so that a closed connection fails fast; a close that
            // happens during the wait shows up as a failed write or a failed reply.
            if (m_stream == null || Volatile.Read(ref m_closed) != 0)
                throw new IOException("Not connected to the controller");
            await m_requestLock.WaitAsync(token).ConfigureAwait(false);
            try
            {
                // RunContinuationsAsynchronously stops the read loop from running the requester's
                // continuation inline, so a slow caller cannot stall reading.
                var reply = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
                // The slot is set before writing, so an answer that arrives immediately finds it.
                lock (m_replyLock)
                    m_reply = reply;
                var bytes = Encoding.UTF8.GetBytes(header + "\n");
                await m_stream.WriteAsync(bytes, 0, bytes.Length, token).ConfigureAwait(false);
                if (body != null)
                    await m_stream.WriteAsync(body, 0, body.Length, token).ConfigureAwait(false);
                // The timeout starts only after the body is sent, so a slow upload does not count
                // against it; cancelling the token also ends the wait.
                var timeout = Task.Delay(ReplyTimeout, token);
                if (await Task.WhenAny(reply.Task, timeout).ConfigureAwait(false) != reply.Task)
                {
                    token.ThrowIfCancellationRequested();
                    // A timeout closes the connection because a late answer could no longer be
                    // matched to its request; a cancelled token throws first and leaves the
                    // connection open.
                    Close("The controller did not answer " + header.Split(' ')[0]);
                    throw new TimeoutException("The controller did not answer " + header.Split(' ')[0]);
                }
                return await reply.Task.ConfigureAwait(false);
            }
            finally
            {
                // Released in finally, so a failed request does not block the next one.
                m_requestLock.Release();
            }
        }

        private async Task ReadLoop()
        {
            var reason = "Connection closed by the controller";
            try
            {
                while (true)
                {
                    var header = await ReadLineAsync().ConfigureAwait(false);
                    // A null line means the controller ended the stream, and the loop closes with
                    // the default reason.
                    if (header == null)
                        break;
                    var space = header.IndexOf(' ');
                    var verb = space < 0 ? header : header.Substring(0, space);
                    var argument = space < 0 ? "" : header.Substring(space + 1);
                    if (verb == "ERR")
                    {
                        // ERR carries no body: its argument is the reason, and no bytes are read.
                        CompleteReply(null, new RefusedException(argument));
                        continue;
                    }
                    // Every other verb is followed by exactly as many bytes as its number says; a
                    // missing or non-numeric length throws and ends the loop.
                    var body = await ReadExactlyAsync(int.Parse(argument)).ConfigureAwait(false);
                    // ALARM frames may arrive between answers and leave the pending reply alone;
                    // any other verb, not only OK, is taken as the answer. Alarm handlers run on
                    // the read loop, so a slow handler delays reading.
                    if (verb == "ALARM")
                        Alarm?.Invoke(this, new EventArgs<Alarm>(new Alarm(TimeSpan.Zero, Encoding.ASCII.GetString(body))));
                    else
                        CompleteReply(body, null);
                }
            }
            catch (Exception ex)
            {
                reason = ex.Message;
            }
            Close(reason);
        }

        private void CompleteReply(byte[] body, Exception error)
        {
            TaskCompletionSource<byte[]> reply;
            lock (m_replyLock)
            {
                // The slot is taken and cleared under the lock, so one answer completes at most
                // one request, and an answer with no request waiting is dropped.
                reply = m_reply;
                m_reply = null;
            }
            if (reply == null)
                return;
            if (error != null)
                reply.TrySetException(error);
            else
                reply.TrySetResult(body);
        }

        private void FailPendingReply(Exception error)
        {
            CompleteReply(null, error);
        }

        /// <summary>Ends the connection once, raising Disconnected unless it was disposed.</summary>
        private void Close(string reason)
        {
            Interlocked.Exchange(ref m_watchDog, null)?.Cancel();
            // Only the first caller gets past this point, but the watchdog is cancelled on every
            // call.
            if (Interlocked.Exchange(ref m_closed, 1) != 0)
                return;
            Trace("Disconnected: " + reason);
            m_tcp?.Close();
            FailPendingReply(new IOException(reason));
            // Raised on whichever thread called Close: the read loop, the watchdog or a requester
            // that timed out.
            Disconnected?.Invoke(this, new EventArgs<string>(reason));
        }

        private async Task<string> ReadLineAsync()
        {
            var line = new MemoryStream();
            var one = new byte[1];
            while (true)
            {
                // Reads one byte at a time so that nothing past the newline is consumed, leaving
                // the body bytes for ReadExactlyAsync.
                if (await m_stream.ReadAsync(one, 0, 1).ConfigureAwait(false) == 0)
                    return null;
                if (one[0] == (byte)'\n')
                    return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
                line.WriteByte(one[0]);
            }
        }

        private async Task<byte[]> ReadExactlyAsync(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            // ReadAsync may return fewer bytes than asked for, so this loops; the stream ending
            // mid-body throws, and a count of 0 returns an empty array at once.
            while (read < count)
            {
                var n = await m_stream.ReadAsync(buffer, read, count - read).ConfigureAwait(false);
                if (n == 0)
                    throw new IOException("Connection closed by the controller");
                read += n;
            }
            return buffer;
        }

        private void Trace(string message)
        {
            m_parameters.Trace(new TraceEvent(message));
        }

        /// <summary>The controller answered "ERR": it refused the request.</summary>
        private sealed class RefusedException : Exception
        {
            public RefusedException(string message) : base(message)
            {
            }
        }
    }
}
