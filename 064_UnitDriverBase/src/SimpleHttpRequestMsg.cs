using System;
using UnitDriverCommon;
using System.Net;

namespace UnitDriverBase
{
    public class SimpleHttpRequestMsg : RequestMsg
    {
        protected string m_path;
        protected string m_additionalParams;
        protected Cookie m_cookie;

        /// <summary>
        /// Constructor for request message.
        /// </summary>
        /// <param name="connectParams">Parameters of connection with the unit</param>
        /// <param name="path">The path part of the message.</param>
        /// <param name="cookie">Authentication cookie for the request</param>
        public SimpleHttpRequestMsg(ConnectParams connectParams, string path, Cookie cookie = null)
        {
            m_connectParams = connectParams;
            m_cookie = cookie;
            // Everything from the first '?' onward, the '?' included, is kept apart as the query.
            // For example "status/info?id=3" gives path "status/info" and query "?id=3".
            int splitPoint = path.IndexOf('?');
            if (splitPoint >= 0)
            {
                m_additionalParams = path.Substring(splitPoint, path.Length - splitPoint);
                m_path = path.Substring(0, splitPoint);
            }
            else
            {
                // With no '?' the query field stays null, so the built URI has no query part.
                m_path = path;
            }
        }

        /// <summary>
        /// Authentication Cookie for the Request
        /// </summary>
        public Cookie Cookie
        {
            get { return m_cookie; }

            set { m_cookie = value; }
        }

        /// <summary>
        /// Uri for consuming commands.
        /// </summary>
        public override Uri Uri
        {
            get 
            {
                // The scheme comes from the base class, and the host and port come from the
                // connection parameters each time this is read, so changes to those parameters
                // show up in the next URI.
                var builder = new UriBuilder(Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, m_path, m_additionalParams);
                return builder.Uri;
            }
        }
    }
}
