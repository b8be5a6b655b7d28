/*
 * Describes one read or write request to the unit and builds its URL. The action chooses the query
 * prefix and how the parameter list is appended: reads list serialized parameter names after the
 * prefix, separated by commas, and writes add one escaped name=value pair per parameter. The
 * parser later reads Action and ParamValueList when handling the reply.
 */
using System;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace CanonUnitDriver
{
    class CanonHttpRequestMsg : RequestMsg
    {
        public CanonMsgValuePairList ParamValueList
        {
            get { return m_ParamValueList; }
            set { m_ParamValueList = value; }
        }

        protected CanonMsgValuePairList m_ParamValueList;
        protected CanonMsgAction m_requestAction;

        /// <summary>
        /// Constructor (for SetParam or GetParamList)
        /// </summary>
        /// <param name="connectParams"></param>
        /// <param name="requestAction"></param>
        /// <param name="paramValueList"></param>
        public CanonHttpRequestMsg(ConnectParams connectParams, CanonMsgAction requestAction, CanonMsgValuePairList paramValueList = null)
        {
            m_ParamValueList = paramValueList;
            m_connectParams = connectParams;
            m_requestAction = requestAction;
        }

        public CanonMsgAction Action { get { return m_requestAction; } }
        /// <summary>
        /// The URI is rebuilt on every access, so changes to ParamValueList appear in the next Uri.
        /// </summary>
        public override Uri Uri { get { return BuildRequestUri(); } }

        private Uri BuildRequestUri()
        {
            // Both prefixes begin with '?', so UriBuilder takes the serialized string as the
            // query.
            UriBuilder requestUri = new UriBuilder(Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, CanonMsgHelpers.requestPathBase, Serialize());
            return requestUri.Uri;
        }

        public virtual string Serialize()
        {
            StringBuilder serializedData = new StringBuilder(500);
            bool firstItem = true;

            // Start serializing from scratch
            serializedData.Append(m_requestAction == CanonMsgAction.Read ? CanonMsgHelpers.readUrlPrefix : CanonMsgHelpers.writeUrlPrefix);

            // The list must be set before serializing; the constructor defaults it to null, and
            // foreach throws on null.
            foreach (CanonMsgParamValuePair paramValue in m_ParamValueList)
            {
                // Any action other than Write takes the comma branch: reading two parameters x and
                // y gives "?lg=en&em=3&el=x,y".
                if (m_requestAction == CanonMsgAction.Write)
                {
                    // Only the value is escaped, e.g. "a b" becomes "a%20b" and is appended as
                    // "&name=a%20b"; the serialized name goes in as is.
                    string paramValueString = Uri.EscapeDataString(paramValue.Value);
                    serializedData.Append(@"&" + paramValue.Serialize() + @"=" + paramValueString);
                }
                else
                {
                    // Separate with comas
                    serializedData.Append(firstItem ? string.Empty : CanonMsgHelpers.comma).Append(paramValue.Serialize());
                    firstItem = false;
                }
            }

            return serializedData.ToString();
        }
    }  // CanonHttpRequest
}  // CanonUnitDriver
