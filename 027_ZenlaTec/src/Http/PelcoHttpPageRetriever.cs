/*
 * Adjusts the base HTTP page retriever for these units. Both request builders disable keep-alive.
 * The five-argument builder also attaches an optional client certificate and a Basic Authorization
 * header. Result parsing treats any non-empty page as success and copies the text onto a
 * PelcoHttpResponseMsg when the caller supplies one.
 */
using ZenlaTec.PelcoServiceReferencesSarix;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace ZenlaTec.Http
{
    public class PelcoHttpPageRetriever : HttpPageRetriever
    {
        protected override HttpWebRequest CreateRequest(Uri requestUri, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var webRequest = base.CreateRequest(requestUri, connectParams, responseMsg);

            if (webRequest != null)
            {
                //All connection keep alive are really form problems with the DWVideo, We'll try to turn this off for all units.
                webRequest.KeepAlive = false;
            }

            return webRequest;
        }

        /// <summary>
        /// The certificate is added only when the parameters are PelcoConnectParams holding one.
        /// The Authorization header is added for every request.
        /// </summary>
        protected override HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, ResponseMsg responseMsg, bool keepAlive, Cookie cookie)
        {
            var webRequest = base.CreateRequest(requestURI, connectParams, responseMsg, keepAlive, cookie);
            if (connectParams is PelcoConnectParams pelcoConnectParams)
            {
                if (pelcoConnectParams.ClientCertificate != null)
                {
                    webRequest.ClientCertificates.Add((X509Certificate)pelcoConnectParams.ClientCertificate);
                }
            }

            // The header value is "user:password" as UTF-8 bytes, then Base64 encoded. For
            // example, user "admin" and password "pw" give "YWRtaW46cHc=". The value is assigned
            // by index, so it replaces any Authorization header the base may have set.
            var authInfo = Encoding.UTF8.GetBytes($"{connectParams.UserName}:{connectParams.Password}");

            webRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(authInfo);
                
            return webRequest;
        }

        /// <summary>
        /// Passes null as the internal message, so the page text is not kept anywhere and only the
        /// status changes.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            ParseResultPage(requestMsg, page, responseMsg, null);
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg,
                                        HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // A null or empty body becomes UnknownError, and the status is never set to OK.
                if (string.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "ParseResultPage: Received and empty answer from the unit");
                    return;
                }

                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                // Only a PelcoHttpResponseMsg receives the raw page. Other message types and null
                // are skipped.
                if (internalResponseMsg is PelcoHttpResponseMsg axisResponseMsg)
                {
                    axisResponseMsg.Response = page;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while setting the status or storing the page goes to the
                // base's handler with the same response message.
                ProcessException(ex, responseMsg);
            }
        }
    }
}
