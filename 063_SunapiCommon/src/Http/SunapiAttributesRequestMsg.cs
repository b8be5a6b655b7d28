/*
 * Builds the request URI for an attributes.cgi query from the host in the connection parameters
 * and the fixed attributes prefix plus the caller's path.
 */
using System;
using UnitDriverCommon;

namespace SunapiCommon.Http
{
    public class SunapiAttributesRequestMsg : SunapiHttpRequestMsg
    {
        private const string AttributesPath = "stw-cgi/attributes.cgi/";

        private readonly string m_path;

        public override Uri Uri
        {
            get
            {
                // The empty extra value gives UriBuilder no query or fragment.
                var builder = new UriBuilder(Schema, m_connectParams.IPv4, Port, RequestPath, "");
                return builder.Uri;
            }
        }

        public string RequestPath
        {
            get { return AttributesPath + m_path; }
        }

        public SunapiAttributesRequestMsg(ConnectParams connectParams, string path)
        {
            m_connectParams = connectParams;
            m_path = path;
        }
    }
}
