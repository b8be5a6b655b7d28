/*
 * Turns a list of parameter/value pairs into the HTTP request URI for a unit. Serialize joins the
 * serialized text of each pair with '&'. BuildRequestUri puts '?' in front of that text and uses
 * it as the query after the helper root path, with the host and control port taken from the
 * connection parameters given at construction. The Uri property rebuilds the URI on every read, so
 * any change to the pair list shows up the next time Uri is read.
 */
using System;
using System.Linq;
using System.Text;

using UnitDriverCommon;
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    class BoschDivar700HttpRequestMsg : RequestMsg
    {
        private BoschDivar700MsgParamValuePairList m_paramValuePairList;

        public override Uri Uri
        {
            get { return BuildRequestUri(); }
        }
        public BoschDivar700MsgParamValuePairList ParamValuePairList
        {
            get { return m_paramValuePairList; }
            set { m_paramValuePairList = value; }
        }

        public BoschDivar700HttpRequestMsg(ConnectParams connectParams)
        {
            m_connectParams = connectParams;
            m_paramValuePairList = new BoschDivar700MsgParamValuePairList();
        }

        public string Serialize()
        {
            int len = m_paramValuePairList.Count;
            StringBuilder sb = new StringBuilder();
            foreach (BoschDivar700MsgParamValuePair param in m_paramValuePairList)
            {
                sb.Append(param.Serialize());

                int pos = m_paramValuePairList.IndexOf(param);

                // A '&' follows each pair except the one found at the last position, so pairs a=1,
                // b=2, c=3 give "a=1&b=2&c=3", and an empty list gives an empty string.
                if (pos != len - 1)
                {
                    sb.Append("&");
                }
            }
            return sb.ToString();
        }

        private Uri BuildRequestUri()
        {
            string path, query;
            // The leading '?' is needed because UriBuilder requires its extra-value argument to
            // begin with '?' or '#'. With an empty list the query is just "?".
            string qinit = String.Format("{0}{1}", "?", Serialize ());
            
            path = BoschDivar700MsgHelpers.RootPath;
            query = qinit;

            UriBuilder uriBuilder = new UriBuilder(Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, path, query);
            
            return uriBuilder.Uri; 
        }
    }
}
