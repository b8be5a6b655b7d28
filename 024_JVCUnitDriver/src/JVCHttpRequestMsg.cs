/*
 * Builds a request for the unit's HTTP API. The Uri is rebuilt on every read from the request type
 * and the current parameter list, using the IPv4 address and control port from the connect params
 * together with the base Schema.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace JVCUnitDriver
{
    class JVCHttpRequestMsg : RequestMsg
    {
        JVCRequestType m_Type;
        JVCMsgParamValuePairList m_ParamValuePairList;

        public JVCMsgParamValuePairList ParamValuePairList
        {
            get
            {
                return m_ParamValuePairList;
            }
            set
            {
                m_ParamValuePairList = value;
            }
        }

        public JVCHttpRequestMsg(ConnectParams connectParams, JVCRequestType type)
        {
            m_connectParams = connectParams;
            m_Type = type;
            m_ParamValuePairList = new JVCMsgParamValuePairList();
        }

        public override Uri Uri
        {
            get
            {
                return BuildRequestUri();
            }
        }

        public string Serialize()
        {
            // Pairs are joined with "&" and none is added after the last, so a, b, c give "a&b&c";
            // an empty list gives "", and the query is then only "?".
            int lastIndex = m_ParamValuePairList.Count;

            string queryString = "";
            foreach (JVCMsgParamValuePair paramValuePair in m_ParamValuePairList)
            {
                queryString += paramValuePair.Serialize();

                if (m_ParamValuePairList.IndexOf(paramValuePair) != lastIndex - 1)
                {
                    queryString += "&";
                }
            }
            return queryString;
        }

        private Uri BuildRequestUri()
        {
            string queryString = "?" + Serialize();

            string path;
            switch (m_Type)
            {
                case JVCRequestType.video:
                    path = "api/video";
                    break;
                case JVCRequestType.param:
                    path = "api/param";
                    break;
                default:
                    path = "";
                    break;
            }
            // UriBuilder takes the query as its extra value, and a request type that is neither
            // video nor param leaves the path empty.
            UriBuilder builder = new UriBuilder(Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, path, queryString);

            return builder.Uri;
        }
    }

}
