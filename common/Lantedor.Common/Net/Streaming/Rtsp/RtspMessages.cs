using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Message;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>One "Name: value" line of an RTSP message.</summary>
    public class RtspHeaderField
    {
        private string m_value;

        public RtspHeaderField(string name, string value)
        {
            Name = name;
            m_value = value ?? string.Empty;
        }

        public string Name { get; private set; }

        /// <summary>The value as written on the wire.</summary>
        public virtual string Value
        {
            get { return m_value; }
            protected set { m_value = value ?? string.Empty; }
        }

        /// <summary>The typed field for a known header name, else a plain field.</summary>
        public static RtspHeaderField Create(string name, string value)
        {
            if (string.Equals(name, RtspHeaderSecurityToken.HeaderName, StringComparison.OrdinalIgnoreCase))
                return RtspHeaderSecurityToken.FromWire(value);
            if (string.Equals(name, RtspHeaderSecurityTokenValidity.HeaderName, StringComparison.OrdinalIgnoreCase))
                return RtspHeaderSecurityTokenValidity.FromWire(value);
            if (string.Equals(name, RtspHeaderPlaybackSessionIdentifier.HeaderName, StringComparison.OrdinalIgnoreCase))
                return new RtspHeaderPlaybackSessionIdentifier(value);
            if (string.Equals(name, RtspHeaderTransport.HeaderName, StringComparison.OrdinalIgnoreCase))
                return RtspHeaderTransport.Parse(value);
            if (string.Equals(name, RtspHeaderAuthorization.HeaderName, StringComparison.OrdinalIgnoreCase))
                return new RtspHeaderAuthorization(value);
            if (string.Equals(name, RtspHeaderUserAgent.HeaderName, StringComparison.OrdinalIgnoreCase))
                return new RtspHeaderUserAgent(value);
            if (string.Equals(name, RtspHeaderClientInfo.HeaderName, StringComparison.OrdinalIgnoreCase))
                return new RtspHeaderClientInfo(value);
            return new RtspHeaderField(name, value);
        }

        public override string ToString()
        {
            return Name + ": " + Value;
        }
    }

    /// <summary>X-SecurityToken: the access token, percent-encoded on the wire.</summary>
    public class RtspHeaderSecurityToken : RtspHeaderField
    {
        public const string HeaderName = "X-SecurityToken";

        public RtspHeaderSecurityToken(string token)
            : base(HeaderName, Uri.EscapeDataString(token ?? string.Empty))
        {
        }

        private RtspHeaderSecurityToken()
            : base(HeaderName, string.Empty)
        {
        }

        internal static RtspHeaderSecurityToken FromWire(string wireValue)
        {
            var field = new RtspHeaderSecurityToken();
            field.Value = wireValue;
            return field;
        }

        /// <summary>The token as issued.</summary>
        public string ValueDecoded
        {
            get { return Uri.UnescapeDataString(Value); }
        }
    }

    /// <summary>X-SecurityTokenValidity: the UTC time until which the token is valid (ISO 8601).</summary>
    public class RtspHeaderSecurityTokenValidity : RtspHeaderField
    {
        public const string HeaderName = "X-SecurityTokenValidity";

        public RtspHeaderSecurityTokenValidity(DateTime validUntil)
            : base(HeaderName, validUntil.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture))
        {
            ValidUntil = validUntil.ToUniversalTime();
        }

        public DateTime ValidUntil { get; private set; }

        internal static RtspHeaderField FromWire(string wireValue)
        {
            DateTime validUntil;
            if (DateTime.TryParse(wireValue, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out validUntil))
            {
                return new RtspHeaderSecurityTokenValidity(DateTime.SpecifyKind(validUntil, DateTimeKind.Utc));
            }
            return new RtspHeaderField(HeaderName, wireValue);
        }
    }

    /// <summary>X-PlaybackSessionIdentifier: the serialized playback instance token of a client's playback.</summary>
    public class RtspHeaderPlaybackSessionIdentifier : RtspHeaderField
    {
        public const string HeaderName = "X-PlaybackSessionIdentifier";

        public RtspHeaderPlaybackSessionIdentifier(string value)
            : base(HeaderName, value)
        {
        }

        public RtspHeaderPlaybackSessionIdentifier(PlaybackInstanceToken token)
            : base(HeaderName, token.Serialize())
        {
        }
    }

    /// <summary>The header lines of an RTSP message, in order; names compare without case.</summary>
    public class RtspHeader
    {
        private readonly List<RtspHeaderField> m_fields = new List<RtspHeaderField>();

        public IList<RtspHeaderField> Fields
        {
            get { return m_fields.AsReadOnly(); }
        }

        public void AddHeaderField(RtspHeaderField field)
        {
            if (field == null) throw new ArgumentNullException(nameof(field));
            m_fields.Add(field);
        }

        /// <summary>The CSeq field's number, or -1 when it is missing or not a number.</summary>
        public int CSeq
        {
            get
            {
                int value;
                var cseq = GetHeaderField("CSeq");
                return cseq != null && int.TryParse(cseq.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
            }
        }

        /// <summary>The session id of the Session field (without its timeout), or null.</summary>
        public string Session
        {
            get
            {
                var session = GetHeaderField("Session");
                return session == null ? null : session.Value.Split(';')[0].Trim();
            }
        }

        /// <summary>The platform version the client speaks (X-RtspClientVersion); 0.0 for a client that names none.</summary>
        public Version ClientVersion
        {
            get
            {
                var versionField = GetHeaderField("X-RtspClientVersion");
                Version version;
                return versionField != null && Version.TryParse(versionField.Value.Trim(), out version) ? version : new Version(0, 0);
            }
        }

        /// <summary>The first field of that name, or null.</summary>
        public RtspHeaderField GetHeaderField(string name)
        {
            return m_fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var field in m_fields)
            {
                builder.Append(field.Name).Append(": ").Append(field.Value).Append("\r\n");
            }
            return builder.ToString();
        }
    }
}

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>
    /// Identifies one playback of a client across the RTSP sessions it opens (one per stream);
    /// <see cref="Unlimited"/> marks a playback that no admittance limit counts.
    /// </summary>
    [Serializable]
    public sealed class PlaybackInstanceToken : IEquatable<PlaybackInstanceToken>
    {
        private const string UnlimitedText = "unlimited";

        public static readonly PlaybackInstanceToken Unlimited = new PlaybackInstanceToken(Guid.Empty, true);

        private PlaybackInstanceToken(Guid id, bool unlimited)
        {
            Id = id;
            IsUnlimited = unlimited;
        }

        public PlaybackInstanceToken(Guid id)
            : this(id, false)
        {
        }

        public Guid Id { get; private set; }
        public bool IsUnlimited { get; private set; }

        public static PlaybackInstanceToken NewToken()
        {
            return new PlaybackInstanceToken(Guid.NewGuid());
        }

        public string Serialize()
        {
            return IsUnlimited ? UnlimitedText : Id.ToString("N");
        }

        /// <summary>The token written by <see cref="Serialize"/>, or null for text that is not one.</summary>
        public static PlaybackInstanceToken Deserialize(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            text = text.Trim();
            if (string.Equals(text, UnlimitedText, StringComparison.OrdinalIgnoreCase)) return Unlimited;
            Guid id;
            return Guid.TryParse(text, out id) ? new PlaybackInstanceToken(id) : null;
        }

        public bool Equals(PlaybackInstanceToken other)
        {
            return other != null && IsUnlimited == other.IsUnlimited && Id == other.Id;
        }

        public override bool Equals(object obj) { return Equals(obj as PlaybackInstanceToken); }
        public override int GetHashCode() { return IsUnlimited ? -1 : Id.GetHashCode(); }
        public override string ToString() { return Serialize(); }
    }
}

namespace Lantedor.Net.Streaming.Rtsp.Message
{
    /// <summary>What a validated security token granted to the sender of a request.</summary>
    public class RtspMessageSecurityInformation
    {
        public RtspMessageSecurityInformation(string securityToken, DateTime validUntil)
            : this(securityToken, validUntil, Guid.Empty, null, 0)
        {
        }

        public RtspMessageSecurityInformation(string securityToken, DateTime validUntil, Guid userId, string userName, byte viewingLevel)
        {
            SecurityToken = securityToken;
            ValidUntil = validUntil;
            UserId = userId;
            UserName = userName;
            ViewingLevel = viewingLevel;
        }

        public string SecurityToken { get; private set; }
        public DateTime ValidUntil { get; private set; }
        public Guid UserId { get; private set; }
        public string UserName { get; private set; }
        public byte ViewingLevel { get; private set; }
    }
}

namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>An RTSP request or response: header fields and an optional body.</summary>
    public abstract class RtspMessage
    {
        protected RtspMessage()
        {
            Header = new RtspHeader();
            Body = string.Empty;
        }

        public RtspHeader Header { get; private set; }
        public string Body { get; set; }

        public int CSeq
        {
            get { return Header.CSeq; }
        }

        private string m_debugContext;

        /// <summary>Whether the body came compressed (a Content-Encoding field).</summary>
        public bool IsBodyCompressed()
        {
            var encoding = Header.GetHeaderField("Content-Encoding");
            return encoding != null && !string.IsNullOrWhiteSpace(encoding.Value) && !encoding.Value.Trim().Equals("identity", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Names the request this message belongs to in the logs (the request's debug context).</summary>
        public void SetDebugContext(string debugContext)
        {
            m_debugContext = debugContext;
        }

        /// <summary>A short description for logs: the first line and the sequence number.</summary>
        public virtual string GetDebugContext()
        {
            if (m_debugContext != null)
                return m_debugContext;
            return string.Format(CultureInfo.InvariantCulture, "{0} (CSeq {1})", FirstLine, CSeq);
        }

        public abstract string FirstLine { get; }

        /// <summary>Sets the body and its Content-Type.</summary>
        public void SetBody(string contentType, string body)
        {
            Header.AddHeaderField(new RtspHeaderField("Content-Type", contentType));
            Body = body ?? string.Empty;
        }

        /// <summary>The message as sent: first line, header, blank line, body (with Content-Length set).</summary>
        public string ToWireText()
        {
            var builder = new StringBuilder();
            builder.Append(FirstLine).Append("\r\n");
            foreach (var field in Header.Fields.Where(f => !string.Equals(f.Name, "Content-Length", StringComparison.OrdinalIgnoreCase)))
            {
                builder.Append(field.Name).Append(": ").Append(field.Value).Append("\r\n");
            }
            var body = Body ?? string.Empty;
            if (body.Length > 0)
            {
                builder.Append("Content-Length: ").Append(Encoding.UTF8.GetByteCount(body).ToString(CultureInfo.InvariantCulture)).Append("\r\n");
            }
            builder.Append("\r\n").Append(body);
            return builder.ToString();
        }

        /// <summary>Reads header lines up to the blank line, then Content-Length bytes of body.</summary>
        protected static async Task ReadHeaderAndBodyAsync(RtspMessage message, Stream stream)
        {
            string line;
            while (!string.IsNullOrEmpty(line = await ReadLineAsync(stream).ConfigureAwait(false)))
            {
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                message.Header.AddHeaderField(RtspHeaderField.Create(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
            }
            int length;
            var lengthField = message.Header.GetHeaderField("Content-Length");
            if (lengthField != null && int.TryParse(lengthField.Value, out length) && length > 0)
            {
                var body = new byte[length];
                await ReadFullyAsync(stream, body).ConfigureAwait(false);
                message.Body = Encoding.UTF8.GetString(body);
            }
        }

        protected static async Task ReadFullyAsync(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = await stream.ReadAsync(buffer, read, buffer.Length - read).ConfigureAwait(false);
                if (n == 0) throw new EndOfStreamException("The RTSP message ended early.");
                read += n;
            }
        }

        /// <summary>One CRLF- (or LF-) ended line, read byte by byte so no body byte is consumed; null at end of stream.</summary>
        protected static async Task<string> ReadLineAsync(Stream stream)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                int n = await stream.ReadAsync(one, 0, 1).ConfigureAwait(false);
                if (n == 0) return bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
                if (one[0] == (byte)'\n') break;
                bytes.Add(one[0]);
            }
            if (bytes.Count > 0 && bytes[bytes.Count - 1] == (byte)'\r') bytes.RemoveAt(bytes.Count - 1);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }

    public class RtspRequest : RtspMessage
    {
        public RtspRequest(string method, Uri url)
        {
            Method = method;
            Url = url;
        }

        public string Method { get; private set; }
        public Uri Url { get; private set; }

        /// <summary>The client's TLS certificate (base 64 DER) when the request came over RTSPS.</summary>
        public string ClientCertificate { get; set; }

        /// <summary>Set by the token validator once the request's token is accepted.</summary>
        public RtspMessageSecurityInformation SecurityInformation { get; set; }

        /// <summary>The end point of the client that sent the request.</summary>
        public System.Net.IPEndPoint ReceivedFrom { get; set; }

        /// <summary>Reads one request (request line, header, body) from the stream; null at its end.</summary>
        public static async Task<RtspRequest> ReadAsync(Stream stream)
        {
            string requestLine;
            var first = new byte[1];
            do
            {
                if (await stream.ReadAsync(first, 0, 1).ConfigureAwait(false) == 0) return null;
                requestLine = string.Empty;
                if (first[0] == (byte)'$')
                {
                    // Data the client interleaves on the connection (its RTCP reports): "$", channel, length, data.
                    var frameHeader = new byte[3];
                    await ReadFullyAsync(stream, frameHeader).ConfigureAwait(false);
                    await ReadFullyAsync(stream, new byte[(frameHeader[1] << 8) | frameHeader[2]]).ConfigureAwait(false);
                }
                else if (first[0] != (byte)'\r' && first[0] != (byte)'\n')
                {
                    requestLine = (char)first[0] + (await ReadLineAsync(stream).ConfigureAwait(false) ?? string.Empty);
                }
            }
            while (requestLine.Length == 0);
            var parts = requestLine.Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("RTSP/", StringComparison.Ordinal))
            {
                throw new InvalidDataException("Not an RTSP request: " + requestLine);
            }
            var request = parts[0] == RtspMethodTypes.Setup
                ? new Lantedor.Net.Streaming.Rtsp.Requests.RtspSetupRequest(new Uri(parts[1], UriKind.RelativeOrAbsolute))
                : new RtspRequest(parts[0], new Uri(parts[1], UriKind.RelativeOrAbsolute));
            await ReadHeaderAndBodyAsync(request, stream).ConfigureAwait(false);
            return request;
        }

        public override string FirstLine
        {
            get { return Method + " " + Url + " RTSP/1.0"; }
        }
    }

    public class RtspResponse : RtspMessage
    {
        public RtspResponse(int statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase ?? string.Empty;
        }

        /// <summary>A 200 OK response.</summary>
        public RtspResponse()
            : this(RtspResponseStatusCodes.OK)
        {
        }

        public RtspResponse(RtspResponseStatusCodes status)
        {
            Status = status;
        }

        public int StatusCode { get; private set; }
        public string ReasonPhrase { get; private set; }

        /// <summary>The status as the server names it; setting it sets the code and its reason phrase.</summary>
        public RtspResponseStatusCodes Status
        {
            get { return (RtspResponseStatusCodes)StatusCode; }
            set
            {
                StatusCode = (int)value;
                ReasonPhrase = RtspResponseStatusCodesExtensions.GetReasonPhrase(value);
            }
        }

        public override string FirstLine
        {
            get { return "RTSP/1.0 " + StatusCode.ToString(CultureInfo.InvariantCulture) + " " + ReasonPhrase; }
        }

        /// <summary>Reads one response (status line, header, body) from the stream.</summary>
        public static async Task<RtspResponse> ReadAsync(Stream stream)
        {
            var statusLine = await ReadLineAsync(stream).ConfigureAwait(false);
            var parts = (statusLine ?? string.Empty).Split(new[] { ' ' }, 3);
            int code;
            if (parts.Length < 2 || !parts[0].StartsWith("RTSP/", StringComparison.Ordinal) || !int.TryParse(parts[1], out code))
            {
                throw new InvalidDataException("Not an RTSP answer: " + statusLine);
            }
            var response = new RtspResponse(code, parts.Length > 2 ? parts[2] : string.Empty);
            await ReadHeaderAndBodyAsync(response, stream).ConfigureAwait(false);
            return response;
        }
    }

    /// <summary>An RTSP message that a server or client received.</summary>
    public class RtspMessageReceivedEventArgs : EventArgs
    {
        public RtspMessageReceivedEventArgs(RtspMessage message)
        {
            Message = message;
        }

        public RtspMessageReceivedEventArgs(RtspMessage message, Lantedor.Net.Streaming.Rtsp.Server.RtspServerConnection connection)
            : this(message)
        {
            Connection = connection;
        }

        public RtspMessage Message { get; private set; }

        /// <summary>The server connection the message came on; null for a message built by its caller.</summary>
        public Lantedor.Net.Streaming.Rtsp.Server.RtspServerConnection Connection { get; private set; }
    }

    /// <summary>Sends data interleaved on the RTSP TCP connection ($ channel framing).</summary>
    public interface IRtspInterleavedSender
    {
        void SendInterleaved(byte channel, byte[] buffer, int offset, int count);
    }
}

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    /// <summary>The server side of one RTSP connection, through which a request is answered.</summary>
    public interface IRtspServerCallback
    {
        /// <summary>Answers the request: the response takes its CSeq (and Session) from the request.</summary>
        void SendResponse(RtspMessageReceivedEventArgs request, RtspResponse response);

        void SendResponse(RtspMessageReceivedEventArgs request, RtspResponseStatusCodes status);

        IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs request, RtspResponse response, AsyncCallback callback, object state);

        /// <summary>As the four-argument form; compress asks for the body to be compressed as the request's was.</summary>
        IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs request, RtspResponse response, bool compress, AsyncCallback callback, object state);

        void EndSendResponse(RtspMessageReceivedEventArgs request, IAsyncResult asyncResult);

        /// <summary>Sends data interleaved on the connection, on the channel.</summary>
        void SendData(int channel, byte[] buffer, int offset, int count);

        /// <summary>Closes the connection the request came on.</summary>
        void DropConnection(RtspMessageReceivedEventArgs request);
    }

    /// <summary>Checks the security token a request carries, before the server serves it.</summary>
    public interface IRtspSecurityTokenValidator : IDisposable
    {
        Lantedor.Security.SecurityTokenValidationResult ValidateSecurityToken(RtspRequest request);
    }
}
