/*
 * Checks incoming RTSP requests, extracts their fields and converts failures into status codes.
 * ExtractAnnounceRequest and ValidateDescribeRequest throw an RtspResponseException carrying 400
 * when a check fails. The GetParameter and Setup checks instead return a bool and hand back the
 * error through an out parameter. GetErrorCodeFromException turns any of these errors into a
 * response status.
 */
#region Imports

using System;
using System.Net;
using Lantedor.Net;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Sdp;

#endregion

namespace Lantedor.StreamManagement.Role.Rtsp
{
    /// <summary>
    /// Rtsp request validator
    /// </summary>
    internal static class RtspRequestValidator
    {
        public static void ExtractAnnounceRequest(RtspRequest request, out Guid streamOwnerGuid, out IPEndPoint hostEndPoint, out Guid streamOwnerServerGuid, out SessionDescriptor sdp)
        {
            try
            {
                var userAgent = request.Header.GetHeaderField("User-Agent") as RtspHeaderUserAgent;
                var host = request.Header.GetHeaderField("Host");
                var serverId = request.Header.GetHeaderField("X-LantedorServerId");

                // Checks run in the order User-Agent, Host, X-LantedorServerId, so the first
                // missing header decides which exception becomes the inner exception.
                if (userAgent == null || !userAgent.IsValid)
                {
                    throw new InvalidOperationException("Invalid user agent");
                }

                streamOwnerGuid = userAgent.ApplicationGuid;

                if (host == null)
                {
                    throw new InvalidOperationException("Invalid host");
                }

                hostEndPoint = IpEndPointHelpers.Parse(host.Value, 554);

                if (serverId == null)
                {
                    throw new InvalidOperationException("Invalid lantedorServerId");
                }

                // Guid parsing throws for a malformed value; like the SDP parse below, that
                // failure is caught and reported as a 400.
                streamOwnerServerGuid = new Guid(serverId.Value);
                sdp = SessionDescriptor.Parse(request.Body);
            }
            catch (Exception ex)
            {
                // Every failure, including a null-reference error from a null request, becomes a
                // 400 wrapping the original exception; the out values are only usable when no
                // exception escapes.
                throw new RtspResponseException("Invalid announce request", (RtspResponseStatusCodes)400, ex);
            }
        }

        public static RtspResponseStatusCodes GetErrorCodeFromException(Exception ex)
        {
            var errorCode = (RtspResponseStatusCodes)500;

            // Any other exception type, including a plain InvalidOperationException, keeps the 500
            // default.
            if (ex is RtspResponseException)
            {
                errorCode = ((RtspResponseException)ex).ErrorCode;
            }

            return errorCode;
        }

        public static void ValidateDescribeRequest(RtspMessage request)
        {
            try
            {
                var acceptHeader = request.Header.GetHeaderField("Accept");

                // Exact, case-sensitive comparison: a list such as application/sdp, text/plain
                // fails the check.
                if (acceptHeader == null || acceptHeader.Value != "application/sdp")
                {
                    throw new InvalidOperationException("Invalid accept header");
                }
            }
            catch (Exception ex)
            {
                throw new RtspResponseException("Invalid describe request", (RtspResponseStatusCodes)400, ex);
            }
        }

        public static bool IsGetParameterRequestValid(RtspMessage request, out Exception error)
        {
            var isValid = false;
            error = null;

            try
            {
                // The body must be exactly SecurityToken under ordinal comparison; a null or empty
                // body short-circuits before Equals is reached.
                isValid = !string.IsNullOrEmpty(request.Body) && request.Body.Equals("SecurityToken");

                if (!isValid)
                {
                    // This error is a plain InvalidOperationException, so
                    // GetErrorCodeFromException maps a mismatched body to 500; only an exception
                    // thrown during the check is reported as 400.
                    error = new InvalidOperationException("Invalid GetParameter request");
                }
            }
            catch (Exception ex)
            {
                error = new RtspResponseException("Invalid GetParameter request", (RtspResponseStatusCodes)400, ex);
            }

            return isValid;
        }

        public static bool IsSetupRequestValid(RtspMessage request, out Exception error)
        {
            var isValid = false;
            error = null;

            try
            {
                // The is test is false both when the header is absent and when it was parsed into
                // a type other than RtspHeaderTransport.
                isValid = request.Header.GetHeaderField("Transport") is RtspHeaderTransport;

                if (!isValid)
                {
                    // As with GetParameter, a failed check gives an error that maps to 500, not
                    // 400.
                    error = new InvalidOperationException("Invalid transport header");
                }
            }
            catch (Exception ex)
            {
                error = new RtspResponseException("Invalid setup request", (RtspResponseStatusCodes)400, ex);
            }

            return isValid;
        }
    }
}
