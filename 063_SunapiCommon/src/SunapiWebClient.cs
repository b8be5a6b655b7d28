using System;
using System.Net;

namespace SunapiCommon
{
    /// <summary>
    /// Defines a WebClient that keeps the connection alive
    /// </summary>
    internal class SunapiWebClient : WebClient
    {
        /// <summary>
        /// Override of the GetWebRequest method to keep the connection alive
        /// </summary>
        /// <param name="address">The URI address</param>
        /// <returns>The newly instantiated Web Request object</returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            var reqAsHttp = request as HttpWebRequest;
            if (reqAsHttp != null)
            {
                reqAsHttp.KeepAlive = true;
                // HTTP/1.0 makes the server send the body unchunked, so the stream yields raw
                // event lines as they arrive.
                reqAsHttp.ProtocolVersion = HttpVersion.Version10;
            }
            return request;
        }
    }
}
