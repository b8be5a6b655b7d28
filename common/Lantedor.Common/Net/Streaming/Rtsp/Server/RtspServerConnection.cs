/*
 * Serves one accepted client connection of the RTSP server. Responses and interleaved RTP data are
 * written to the same stream under one lock, so bytes from different threads never mix.
 * SendResponse fills in CSeq, Session and Server from the request and the server before writing,
 * and records each session the response carries, readable as a snapshot through Sessions. Close
 * marks the connection closed once, disposes the stream and socket and raises the closed event;
 * any later write throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    /// <summary>
    /// One client connection of an <see cref="RtspServer"/>: answers its requests (each response
    /// takes the request's CSeq, and its Session unless it names one) and carries its interleaved data.
    /// </summary>
    public class RtspServerConnection : RtspConnection, IRtspServerCallback
    {
        private readonly TcpClient m_client;
        private readonly Stream m_stream;
        private readonly string m_serverName;
        /// <summary>
        /// Guards both writes and the IsClosed flag, so a write either completes before Close or
        /// sees the connection closed.
        /// </summary>
        private readonly object m_writeLock = new object();
        private readonly HashSet<string> m_sessions = new HashSet<string>();

        internal RtspServerConnection(TcpClient client, Stream stream, string serverName)
        {
            m_client = client;
            m_stream = stream;
            m_serverName = serverName;
            // The endpoints are captured now so they stay readable after the socket closes.
            LocalEndPoint = (IPEndPoint)client.Client.LocalEndPoint;
            RemoteEndPoint = (IPEndPoint)client.Client.RemoteEndPoint;
            // Builds 32 hex digits from a new GUID, fixed for the life of the connection.
            Nonce = Guid.NewGuid().ToString("N");
        }

        public IPEndPoint LocalEndPoint { get; private set; }
        public IPEndPoint RemoteEndPoint { get; private set; }
        public bool IsClosed { get; private set; }

        /// <summary>The Digest nonce this connection's client is challenged with.</summary>
        internal string Nonce { get; private set; }

        internal IEnumerable<string> Sessions
        {
            // Returns a copy, so callers can enumerate while other threads add sessions.
            get { lock (m_sessions) return new List<string>(m_sessions); }
        }

        internal void NoteSession(string session)
        {
            if (string.IsNullOrEmpty(session)) return;
            lock (m_sessions) m_sessions.Add(session);
        }

        public void SendResponse(RtspMessageReceivedEventArgs request, RtspResponse response)
        {
            var requestHeader = request.Message.Header;
            if (response.Header.GetHeaderField("CSeq") == null && requestHeader.GetHeaderField("CSeq") != null)
                response.Header.AddHeaderField(new Header.RtspHeaderField("CSeq", requestHeader.GetHeaderField("CSeq").Value));
            if (response.Header.GetHeaderField("Session") == null && requestHeader.Session != null)
                response.Header.AddHeaderField(new Header.RtspHeaderField("Session", requestHeader.Session));
            // Records the session after the copy step, including one the handler set itself.
            // Duplicates and empty values are ignored.
            NoteSession(response.Header.Session);
            if (response.Header.GetHeaderField("Server") == null && !string.IsNullOrEmpty(m_serverName))
                response.Header.AddHeaderField(new Header.RtspHeaderField("Server", m_serverName));
            Write(Encoding.UTF8.GetBytes(response.ToWireText()));
        }

        public void SendResponse(RtspMessageReceivedEventArgs request, RtspResponseStatusCodes status)
        {
            SendResponse(request, new RtspResponse(status));
        }

        public IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs request, RtspResponse response, AsyncCallback callback, object state)
        {
            // Completes synchronously. A failure is stored in the result instead of being thrown
            // here.
            var result = new AsyncResult<bool>(callback, state);
            try
            {
                SendResponse(request, response);
            }
            catch (Exception ex)
            {
                result.Complete(ex, true);
                return result;
            }
            result.Complete(true, true);
            return result;
        }

        /// <summary>Bodies are sent as they are: this server writes no Content-Encoding.</summary>
        public IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs request, RtspResponse response, bool compress, AsyncCallback callback, object state)
        {
            // The compress flag has no effect.
            return BeginSendResponse(request, response, callback, state);
        }

        public bool IsDisposed
        {
            get { return IsClosed; }
        }

        public bool Connected
        {
            get { return !IsClosed; }
        }

        public void EndSendResponse(RtspMessageReceivedEventArgs request, IAsyncResult asyncResult)
        {
            ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        public void SendData(int channel, byte[] buffer, int offset, int count)
        {
            // Interleaved framing writes '$', the channel byte, the payload length as two
            // big-endian bytes and then the payload. A count of 1400 writes 0x05 0x78, and only
            // the low 16 bits of the count are written.
            var frame = new byte[4 + count];
            frame[0] = (byte)'$';
            frame[1] = (byte)channel;
            frame[2] = (byte)(count >> 8);
            frame[3] = (byte)count;
            Buffer.BlockCopy(buffer, offset, frame, 4, count);
            Write(frame);
        }

        public void DropConnection(RtspMessageReceivedEventArgs request)
        {
            Close();
        }

        private void Write(byte[] bytes)
        {
            lock (m_writeLock)
            {
                if (IsClosed) throw new ObjectDisposedException(nameof(RtspServerConnection), "The RTSP connection is closed.");
                m_stream.Write(bytes, 0, bytes.Length);
                m_stream.Flush();
            }
        }

        internal void Close()
        {
            lock (m_writeLock)
            {
                // Only the first call disposes and raises the closed event. The flag is set under
                // the write lock, but the disposal happens outside it.
                if (IsClosed) return;
                IsClosed = true;
            }
            m_stream.Dispose();
            m_client.Close();
            OnClosed(null);
        }
    }
}
