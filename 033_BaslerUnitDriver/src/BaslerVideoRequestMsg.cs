/*
 * Builds the request for a video stream, picking scheme, port and path from the encoding string
 * given at construction. An encoding of exactly "mjpeg" gives an http request to cgi-bin/mjpeg on
 * the base port. Any other encoding gives an rtsp request whose path is the encoding itself, on
 * RtspPort.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    internal class BaslerVideoRequestMsg : BaslerRequestMsg
    {
        private string m_Encoding;
        private bool m_MulticastEnabled;
        /// <summary>
        /// 554 is the standard RTSP port, used by Port for non-mjpeg encodings unless RtspPort is
        /// set.
        /// </summary>
        private int m_RtspPort = 554;
        public BaslerVideoRequestMsg(ConnectParams connectParams, string encoding)
        {
            m_ValuePairList = new BaslerMsgValuePairList();
            m_connectParams = connectParams;
            m_Encoding = encoding;
            m_MulticastEnabled = false;
        }

        public override string Schema
        {
            get
            {
                // The match is exact and case-sensitive, so "MJPEG" would be sent over rtsp.
                return m_Encoding == "mjpeg" ? "http" : "rtsp";
            }
        }
        public override int Port
        {
            get
            {
                return m_Encoding == "mjpeg" ? base.Port : RtspPort;
            }
        }
        public int RtspPort
        {
            get
            {
                return m_RtspPort;
            }
            set
            {
                m_RtspPort = value;
            }
        }
        public bool MulticastEnabled
        {
            get
            {
                return m_MulticastEnabled;
            }
            set
            {
                m_MulticastEnabled = value;
            }
        }

        public override string Serialize()
        {
            // Joins the pairs with "&" between them and none at the end: pairs a, b, c give
            // "a&b&c", and an empty list gives "".
            int pairNumber = m_ValuePairList.Count;
            string serialized = "";
            foreach (BaslerMsgParamValuePair p in m_ValuePairList)
            {
                serialized += p.Serialize();
                if (m_ValuePairList.IndexOf(p) != (pairNumber - 1))
                {
                    serialized += "&";
                }
            }
            return serialized;
        }

        public override string RequestPath
        {
            get
            {
                // For a non-mjpeg encoding such as "h264", the path is "h264".
                return m_Encoding == "mjpeg" ? "cgi-bin/mjpeg" : m_Encoding;
            }
        }
    }
}
