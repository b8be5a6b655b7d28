/*
 * Holds the per-request state for one received RTSP message: the server callback, the event args,
 * a start time and a log report that AddTrace appends to. The constructor reads the Host and
 * User-Agent headers once to fill EndPoint and StreamOwner. If the message is not a request, or a
 * header is absent or invalid, the matching property is left unset. Request is recomputed on each
 * read and turns any failure to obtain an RtspRequest into a 400 RtspResponseException.
 */
#region Imports

using System;
using System.Net;
using Lantedor.Net;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.StreamManagement.Extensions;
using Lantedor.StreamManagement.Role.Diagnostics;
using Lantedor.StreamManagement.Role.Interfaces;

#endregion

namespace Lantedor.StreamManagement.Role.Rtsp
{
    /// <summary>
    /// The Rtsp request context
    /// </summary>
    internal class RtspRequestContext : IMediaRouterRequestContext
    {
        #region Fields

        /// <summary>
        /// Captured in UTC by the constructor; ElapsedTime subtracts it from the current UTC time
        /// on every read, so the value keeps growing between reads.
        /// </summary>
        private readonly DateTime m_startTime;
        private readonly LogReport m_log;

        #endregion

        #region Properties

        /// <summary>
        /// Stream owner.
        /// </summary>
        public Guid StreamOwner { get; private set; }

        /// <summary>
        /// Gets the end point.
        /// </summary>
        public IPEndPoint EndPoint { get; private set; }

        /// <summary>
        /// Gets the callback.
        /// </summary>
        public IRtspServerCallback Callback { get; private set; }

        /// <summary>
        /// Gets the elapsed time.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return DateTime.UtcNow - m_startTime; }
        }

        /// <summary>
        /// Gets the log report.
        /// </summary>
        public LogReport Report
        {
            get { return m_log; }
        }

        /// <summary>
        /// Adds the given <paramref name="message"/> to the log.
        /// </summary>
        public void AddTrace(string message)
        {
            m_log.Add(message);
        }

        /// <summary>
        /// Gets the debug context.
        /// </summary>
        public string DebugContext
        {
            get { return RequestArgs == null ? string.Empty : RequestArgs.GetDebugContext(); }
        }

        /// <summary>
        /// Gets the request args.
        /// </summary>
        public RtspMessageReceivedEventArgs RequestArgs { get; private set; }

        /// <summary>
        /// Gets the request.
        /// </summary>
        public RtspRequest Request
        {
            get
            {
                try
                {
                    var request = RequestArgs.Message as RtspRequest;

                    if (request == null)
                    {
                        throw new InvalidCastException("RtspMessage is not of type RtspRequest");
                    }

                    return request;
                }
                catch (Exception ex)
                {
                    // The catch also wraps the cast failure thrown just above and any exception
                    // from reading RequestArgs, so every failure here surfaces as a 400, which
                    // RtspRequestValidator.GetErrorCodeFromException passes back unchanged.
                    throw new RtspResponseException("Invalid rtsp request", (RtspResponseStatusCodes)400, ex);
                }
            }
        }
        #endregion

        public RtspRequestContext(IRtspServerCallback callback, RtspMessageReceivedEventArgs requestArgs)
        {
            Callback = callback;
            RequestArgs = requestArgs;
            m_startTime = DateTime.UtcNow;
            m_log = new LogReport("RTSP Request");

            RtspRequest request = requestArgs.Message as RtspRequest;

            if (request != null)
            {
                RtspHeaderField hostHeaderField = request.Header.GetHeaderField("Host");

                if (hostHeaderField != null)
                {
                    // 554, the well-known RTSP port, is passed to the parser along with the raw
                    // Host value.
                    var hostEndPoint = IpEndPointHelpers.Parse(hostHeaderField.Value, 554);
                    var hostIpAddress = request.ReceivedFrom.Address ?? hostEndPoint.Address;
                    EndPoint = new IPEndPoint(hostIpAddress, hostEndPoint.Port);
                }

                var userAgent = request.Header.GetHeaderField("User-Agent") as RtspHeaderUserAgent;

                // Only a User-Agent parsed as RtspHeaderUserAgent and reporting IsValid sets the
                // owner; otherwise StreamOwner keeps its default value.
                if (userAgent != null && userAgent.IsValid)
                {
                    StreamOwner = userAgent.ApplicationGuid;
                }
            }
        }
    }
}
