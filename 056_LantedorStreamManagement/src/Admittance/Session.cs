using System;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    public class Session
    {

        /// <summary>
        /// Gets the arguments of the session.
        /// </summary>
        /// <value>
        /// The arguments.
        /// </value>
        public RtspMessageReceivedEventArgs Args { get; private set; }

        /// <summary>
        /// Gets the session identifier.
        /// </summary>
        /// <value>
        /// The session identifier.
        /// </value>
        public string Id { get; private set; }

        /// <summary>
        /// Parsed again from the RTSP header on each read; null when the header is absent or not of
        /// the playback identifier type.
        /// </summary>
        public PlaybackInstanceToken PlaybackSessionId
        {
            get
            {
                if (Args.Message.Header.GetHeaderField("X-PlaybackSessionIdentifier") is RtspHeaderPlaybackSessionIdentifier identifier)
                {
                    return PlaybackInstanceToken.Deserialize(((RtspHeaderField)identifier).Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the RTSP session.
        /// </summary>
        public IRtspServerCallback RtspServerSession { get; private set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        public DateTime SetupTimeStamp { get; set; }

        /// <summary>
        /// Flag indicating if play was requested.
        /// </summary>
        /// <remarks>
        /// True when play was requested at one point in the session's lifetime.
        /// </remarks>
        /// <value>
        /// <c>true</c> if [play requested]; otherwise, <c>false</c>.
        /// </value>
        public bool PlayRequested { get; set; }

        /// <summary>
        /// Gets the streaming mode.
        /// </summary>
        /// <value>
        /// The streaming mode.
        /// </value>
        public StreamingMode StreamingMode { get; private set; }

        public Guid? UserId { get; set; }
        public string UserName { get; set; }
        public byte? ViewLevel { get; set; }

        public string Uri
        {
            get
            {
                var result = "";
                // Empty when Args is null or the message is not a request; by contrast the
                // constructor casts directly and throws on a non-request.
                if (Args?.Message is RtspRequest request)
                    result = request.Url.PathAndQuery;
                return result;
            }
        }

        /// <summary>
        /// In which subnet is the source of the stream supporting this session.
        /// </summary>
        /// <value>
        /// The source subnet.
        /// </value>
        public Guid SourceSubnet { get; set; }

        /// <summary>
        /// To which subnet is the destination of the stream support this session.
        /// </summary>
        /// <value>
        /// The destination subnet.
        /// </value>
        public Guid DestinationSubnet { get; set; }

        /// <summary>
        /// Are the source and destination of the session in the same subnet. Returns <c>false</c> if this information is unknown.
        /// </summary>
        /// <value>
        /// <c>true</c> if [source and destination in same subnet]; otherwise, <c>false</c>.
        /// </value>
        public bool SourceAndDestinationInSameSubnet => SourceSubnet != Guid.Empty && DestinationSubnet != Guid.Empty && SourceSubnet == DestinationSubnet;

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="Session"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="rtspServerSession">The RTSP server session.</param>
        /// <param name="args">The arguments.</param>
        public Session(string sessionId, IRtspServerCallback rtspServerSession, RtspMessageReceivedEventArgs args)
        {
            Id = sessionId;
            RtspServerSession = rtspServerSession;
            Args = args;
            var uri = ((RtspRequest)args.Message).Url.PathAndQuery;
            // The streaming mode comes from the request path, so every limit and match by mode
            // depends on this parse.
            StreamingMode = FusionStreamUriBuilder.Create(uri).Build().Path.StreamingMode;
        }

        public override string ToString()
        {
            return $"{{Id={Id}, UserId={UserId}, UserName={UserName}, ViewLevel={ViewLevel}, SetupTimeStamp={SetupTimeStamp}, SourceSubnet={SourceSubnet}, DestinationSubnet={DestinationSubnet}}}";
        }

        #endregion
    }
}
