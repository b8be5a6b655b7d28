using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>
    /// An rtsp:// address; the port is 554 when the address names none.
    /// </summary>
    public class RtspUrl
    {
        public RtspUrl(string url)
        {
            Uri = new Uri(url);
        }

        public Uri Uri { get; private set; }

        public static RtspUrl Parse(string url)
        {
            return new RtspUrl(url);
        }

        public int Port
        {
            get { return Uri.IsDefaultPort || Uri.Port <= 0 ? 554 : Uri.Port; }
        }

        public override string ToString()
        {
            return Uri.ToString();
        }
    }

    /// <summary>
    /// The status line of an RTSP answer.
    /// </summary>
    public class RtspRequestStatus
    {
        public RtspRequestStatus(int statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        /// <summary>A request that got no answer (or the answer given), with what went wrong on the way.</summary>
        public RtspRequestStatus(RtspResponse response, RtspConnectionError error, string errorMessage)
            : this(response == null ? 0 : (int)response.Status, errorMessage)
        {
            Response = response;
            m_error = error;
            ErrorMessage = errorMessage;
        }

        private RtspConnectionError? m_error;

        /// <summary>Whether an answer came (Success) or what kept it from coming.</summary>
        public RtspConnectionError Error
        {
            get { return m_error ?? (StatusCode == 0 ? RtspConnectionError.ServerError : RtspConnectionError.Success); }
        }

        public string ErrorMessage { get; private set; }

        public RtspResponseStatusCodes Status
        {
            get { return (RtspResponseStatusCodes)StatusCode; }
        }

        /// <summary>The body of the answer (a DESCRIBE's session description); empty when there is none.</summary>
        public string SDP
        {
            get { return Response == null ? string.Empty : Response.Body ?? string.Empty; }
        }

        public int StatusCode { get; private set; }
        public string ReasonPhrase { get; private set; }

        /// <summary>The whole answer (header and body), when the request got one.</summary>
        public RtspResponse Response { get; internal set; }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public override string ToString()
        {
            return StatusCode + " " + ReasonPhrase;
        }
    }
}

namespace Lantedor.Net.Streaming.Rtsp.Client
{
    /// <summary>
    /// Asks RTSP servers for a stream's description, in the Begin/End pattern.
    /// </summary>
    public partial class RtspClient : IDisposable
    {
        private int m_sequence;

        public RtspClient(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IAsyncResult BeginDescribe(RtspUrl url, NetworkCredential credentials, AsyncCallback callback, object state)
        {
            var completion = new TaskCompletionSource<RtspRequestStatus>(state);
            DescribeAsync(url).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    completion.SetException(task.Exception.InnerExceptions);
                }
                else
                {
                    completion.SetResult(task.Result);
                }
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        public RtspRequestStatus EndDescribe(IAsyncResult asyncResult)
        {
            return ((Task<RtspRequestStatus>)asyncResult).GetAwaiter().GetResult();
        }

        private async Task<RtspRequestStatus> DescribeAsync(RtspUrl url)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(url.Uri.Host, url.Port).ConfigureAwait(false);
                var stream = client.GetStream();
                var request = string.Format("DESCRIBE {0} RTSP/1.0\r\nCSeq: {1}\r\nAccept: application/sdp\r\nUser-Agent: {2}\r\n\r\n",
                    url, System.Threading.Interlocked.Increment(ref m_sequence), Name);
                var bytes = Encoding.ASCII.GetBytes(request);
                await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                var statusLine = await new StreamReader(stream, Encoding.ASCII).ReadLineAsync().ConfigureAwait(false);
                var parts = (statusLine ?? string.Empty).Split(new[] { ' ' }, 3);
                int code;
                if (parts.Length < 2 || !parts[0].StartsWith("RTSP/", StringComparison.Ordinal) || !int.TryParse(parts[1], out code))
                {
                    throw new InvalidDataException("Not an RTSP answer: " + statusLine);
                }
                return new RtspRequestStatus(code, parts.Length > 2 ? parts[2] : string.Empty);
            }
        }
    }
}
