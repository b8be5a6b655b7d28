/*
 * Builds the RTSP URI for the unit's stream from the connection's IPv4 address, the requested
 * codec and the stream number, on the fixed rtsp scheme and port 554.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace SeldeTix
{
    /// <summary>
    /// Rtsp Message class encapsulates the IP, user and password info, the generic request params and action params
    /// Used to get an uri.
    /// </summary>
    internal class EvderelRtspRequestMsg : RequestMsg
    {
        private readonly string m_strCodec = string.Empty;
        private readonly uint m_selectedStream = 1;

        public EvderelRtspRequestMsg(ConnectParams connectParams, string strCodec, uint selectedStream)
        {
            // m_connectParams is inherited from RequestMsg and supplies the host address.
            m_connectParams = connectParams;
            m_strCodec = strCodec;
            m_selectedStream = selectedStream;
        }

        /// <summary>
        /// Each read rebuilds the URI, so it reflects the current m_connectParams.
        /// </summary>
        public override Uri Uri
        {
            get { return BuildRequestUri(); }
        }

        public override string Schema
        {
            get { return "rtsp"; }
        }

        public override int Port
        {
            get { return 554; }
        }

        public string UriString
        {
            get { return BuildRequestUri().ToString(); }
        }

        private Uri BuildRequestUri()
        {
            string streamName;
            // The match on "h264" is case-sensitive; any other codec takes the jpeg path and
            // ignores the selected stream.
            if (m_strCodec.Contains("h264"))
            {
                streamName = (m_selectedStream == 1) ? "h264" : String.Format("h264_{0}", m_selectedStream);
            }
            else
            {
                streamName = "jpeg";
            }

            var uriBuilder = new UriBuilder(Schema,
                                            m_connectParams.IPv4,
                                            Port,
                                            streamName);

            return uriBuilder.Uri;
        }
    }
}
