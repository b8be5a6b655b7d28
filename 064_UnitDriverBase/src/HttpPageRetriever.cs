using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Ccr.Core;
using UnitDriverBase.CCR;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// Base for HTTP unit drivers. It builds the request, sends it, reads the page and maps
    /// failures to a StatusCode on the ResponseMsg.
    /// </summary>
    public abstract class HttpPageRetriever
    {
        public const String HttpHeaderAuthorization = "Authorization";
        public const String HttpHeaderAuthenticate = "WWW-Authenticate";
        public const String AuthenticationSchemeBasic = "Basic";
        public const String AuthenticationSchemeDigest = "Digest";

        /// <summary>
        /// Applied to HttpWebRequest.Timeout. Derived drivers change it through HttpRequestTimeout,
        /// not here.
        /// </summary>
        private const int m_httpRequestTimeoutValue = 10000;
        /// <summary>
        /// Applied to HttpWebRequest.ReadWriteTimeout for body reads and writes. Derived drivers
        /// change it through ReadWriteTimeout.
        /// </summary>
        private const int m_readWriteTimeoutValue = 60000;

        /// <summary>
        /// Process a string containing the result of a query to a unit
        /// </summary>
        /// <param name="requestMsg">The request that got this result page.</param>
        /// <param name="page">The string res</param>
        /// <param name="responseMsg">A response containing the result of the &lt;page&gt;</param>
        protected abstract void ParseResultPage(RequestMsg requestMsg, String page, ResponseMsg responseMsg);

        /// <summary>
        /// The <see cref="HttpWebRequest"/> time out in milliseconds. The default value is <see cref="m_httpRequestTimeoutValue"/>.
        /// </summary>
        protected virtual int HttpRequestTimeout
        {
            get
            {
                return m_httpRequestTimeoutValue;
            }
        }

        /// <summary>
        /// Time-out in milliseconds when reading from or writing to a stream. The default value is <see cref="m_readWriteTimeoutValue"/>.
        /// </summary>
        protected virtual int ReadWriteTimeout
        {
            get
            {
                return m_readWriteTimeoutValue;
            }
        }

        /// <summary>
        /// Create a <see cref="System.Net.HttpWebRequest"/> to <paramref name="requestUri"/> with
        /// authentication parameters from the <paramref name="connectParams"/>.
        /// </summary>
        /// <param name="requestUri">The <see cref="System.Uri"/> on which to make an http request.</param>
        /// <param name="connectParams">The <see cref="ConnectParams"/> holding user name, password and authentication scheme on the unit.</param>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> holding any results of creating the request.</param>
        /// <returns>A <see cref="System.Net.HttpWebRequest"/> if successful, <see langword="null"/> otherwise.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The request can't be closed here as the caller needs to act on it.")]
        protected virtual HttpWebRequest CreateRequest(Uri requestUri, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // Defaults to keep-alive on and no cookie.
            return CreateRequest(requestUri, connectParams, responseMsg, true);
        }

        /// <summary>
        /// Create a <see cref="System.Net.HttpWebRequest"/> to <paramref name="requestURI"/> with
        /// authentication parameters from the <paramref name="connectParams"/> and <see cref="HttpWebRequest.KeepAlive"/>
        /// setting from <paramref name="keepAlive"/>.
        /// </summary>
        /// <param name="requestURI">The <see cref="System.Uri"/> on which to make an http request.</param>
        /// <param name="connectParams">The <see cref="ConnectParams"/> holding user name, password and authentication scheme on the unit.</param>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> holding any results of creating the request.</param>
        /// <param name="keepAlive">The <see cref="HttpWebRequest.KeepAlive"/> value to apply on the request.</param>
        /// <returns>A <see cref="System.Net.HttpWebRequest"/> if successful, <see langword="null"/> otherwise.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The request can't be closed here as the caller needs to act on it.")]
        protected virtual HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, ResponseMsg responseMsg, bool keepAlive)
        {
            return CreateRequest(requestURI, connectParams, responseMsg, keepAlive, null);
        }

        /// <summary>
        /// Create a <see cref="System.Net.HttpWebRequest"/> to <paramref name="requestURI"/> with
        /// authentication parameters from the <paramref name="connectParams"/>. The request will use the
        /// <paramref name="cookie"/> given to make the request.
        /// </summary>
        /// <param name="requestURI">The <see cref="System.Uri"/> on which to make an http request.</param>
        /// <param name="connectParams">The <see cref="ConnectParams"/> holding user name, password and authentication scheme on the unit.</param>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> holding any results of creating the request.</param>
        /// <param name="cookie">The <see cref="System.Net.Cookie"/> to apply on the request.</param>
        /// <returns>A <see cref="System.Net.HttpWebRequest"/> if successful, <see langword="null"/> otherwise.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The request can't be closed here as the caller needs to act on it.")]
        protected virtual HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, ResponseMsg responseMsg, Cookie cookie)
        {
            // Defaults to keep-alive on.
            return CreateRequest(requestURI, connectParams, responseMsg, true, cookie);
        }

        /// <summary>
        /// Create a <see cref="System.Net.HttpWebRequest"/> to <paramref name="requestURI"/> with
        /// authentication parameters from the <paramref name="connectParams"/>. The request will use the
        /// <paramref name="cookie"/> given to make the request and <see cref="HttpWebRequest.KeepAlive"/>
        /// setting from <paramref name="keepAlive"/>.
        /// </summary>
        /// <param name="requestURI">The <see cref="System.Uri"/> on which to make an http request.</param>
        /// <param name="connectParams">The <see cref="ConnectParams"/> holding user name, password and authentication scheme on the unit.</param>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> holding any results of creating the request.</param>
        /// <param name="keepAlive">The <see cref="HttpWebRequest.KeepAlive"/> value to apply on the request.</param>
        /// <param name="cookie">The <see cref="System.Net.Cookie"/> to apply on the request.</param>
        /// <returns>A <see cref="System.Net.HttpWebRequest"/> if successful, <see langword="null"/> otherwise.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The request can't be closed here as the caller needs to act on it.")]
        protected virtual HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, ResponseMsg responseMsg, bool keepAlive, Cookie cookie)
        {
            // Stays null if anything below throws. Callers test for null before using the request.
            HttpWebRequest request = null;
            try
            {
                ICredentials credentials = new NetworkCredential(connectParams.UserName, connectParams.Password);
                // When insecure login is refused or Digest is configured, the credentials are
                // registered only for Digest on this URI. A unit that challenges with Basic then
                // gets no credentials and answers 401, which VerifyAuthenticationScheme turns into
                // UnsecureConnectionRefused.
                if (connectParams.RefuseUnsecureAuth || connectParams.AuthScheme == (UInt32)AuthenticationScheme.Digest)
                {
                    // Set credentials specifically for digest scheme for this URI.
                    CredentialCache credentialCache = new CredentialCache();
                    credentialCache.Add(requestURI, AuthenticationSchemeDigest, (NetworkCredential)credentials);
                    credentials = credentialCache;
                }
                // A URI that is not HTTP or HTTPS throws here, either from Create or from the
                // cast. The exception is caught below and the method returns null.
                request = (HttpWebRequest)WebRequest.Create(requestURI);
                request.Credentials = credentials;
                request.KeepAlive = keepAlive;
                if (cookie != null)
                {
                    // Each request gets its own container, so cookies the unit sets in its reply
                    // are not carried to later requests.
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(cookie);
                }
                
                request.Timeout = HttpRequestTimeout;
                request.ReadWriteTimeout = ReadWriteTimeout;
                
                // With PreAuthenticate on, later requests to the same URI send the Authorization
                // header without waiting for a 401 challenge. It stays off when the scheme is
                // None.
                request.PreAuthenticate = (connectParams.AuthScheme != (UInt32)AuthenticationScheme.Anonymous);
            }
            catch (Exception exception)
            {
                // The error goes into responseMsg and the method returns null, so callers must
                // check the result rather than expect an exception.
                ProcessException(exception, responseMsg);
            }
            
            return request;
        }

        public delegate void FillMsg(out RequestMsg msg);

		/// <summary>
		/// The total work of sending a request and getting a response.
		/// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "This error is currently not resolvable")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "This error is currently not resolvable")]
        public IEnumerator<ITask> SendRequestMsg(ResponseMsg responseMsg, HttpResponseMsg internalResponse, FillMsg fillDelegate)
        {
            RequestMsg msg = null;
            // A failure while building the message is reported as DriverInternalError, and no
            // request is sent.
            try { fillDelegate(out msg); }
            catch (Exception ex) 
            { 
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, ex.Message);
                yield break; 
            }
            // This runs the three-argument GetWebPage, which uses keep-alive.
            yield return new SafeIterativeTask(() => GetWebPage(msg, responseMsg, internalResponse));
        }

        public IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg)
        {
            // This overload parses with the three-argument ParseResultPage, which derived classes
            // must implement.
            HttpWebRequest myRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, true);
            
            if (myRequest != null)
            {
                // Exactly one of the two handlers runs. Either way, execution continues to the
                // authentication check below.
                yield return Arbiter.Choice(
                    ApmToCcrAdapters.GetResponse(myRequest),
                    delegate(WebResponse wr)
                        {
                            ParseResultPage(requestMsg, ExtractPageTextFromResponse(wr), responseMsg);
                        },
                    delegate(Exception e)
                        {
                            ProcessException(e, responseMsg);
                        }
                );

                // This must run after the response or error has been recorded, because it reads
                // the StatusCode and Exception set above.
                VerifyAuthenticationScheme(requestMsg, responseMsg, myRequest);
            }
        }

        public virtual IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            // Defaults to keep-alive on.
            yield return new SafeIterativeTask(() => GetWebPage(requestMsg, responseMsg, internalResponseMsg, true));
        }

        public virtual IEnumerator<ITask> GetWebPage(
            RequestMsg requestMsg,
            ResponseMsg responseMsg,
            HttpResponseMsg internalResponseMsg,
            CancellationToken cancellationToken)
        {
            // Keep-alive is off here, so an aborted request does not leave a pooled connection
            // behind.
            HttpWebRequest myRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, false);
            // The registration is disposed when this iterator ends. A cancellation arriving after
            // that no longer aborts the request.
            using (cancellationToken.Register(() =>
            {
                // CreateRequest returns null on failure, so there may be nothing to abort.
                if (myRequest != null)
                {
                    // An aborted request fails with RequestCanceled, which ProcessException
                    // reports as OperationTimedOut.
                    myRequest.Abort();
                }
            }))
            {
                yield return new SafeIterativeTask(() => GetWebPage(requestMsg, responseMsg, internalResponseMsg, myRequest));
            }
        }

        public virtual IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg, bool keepAlive)
        {
            HttpWebRequest myRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, keepAlive);

            yield return new SafeIterativeTask(() => GetWebPage(requestMsg, responseMsg, internalResponseMsg, myRequest));
        }

        /// <summary>
        /// All GetWebPage overloads that take an HttpResponseMsg end here. It sends a POST body
        /// when the message carries one, then reads the reply.
        /// </summary>
        protected virtual IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg, HttpWebRequest myRequest)
        {
            if (myRequest != null)
            {
                HttpPostRequestMsg postRequest = requestMsg as HttpPostRequestMsg;
                if (postRequest != null)
                {
                    // Method, ContentType and ContentLength must all be set before the request
                    // stream is requested.
                    myRequest.Method = "POST";
                    myRequest.ContentType = postRequest.ContentType;
                    // ContentLength must equal the number of bytes written below.
                    myRequest.ContentLength = postRequest.ContentData.Length;
                    
                    yield return Arbiter.Choice(
                        ApmToCcrAdapters.GetRequestStream(myRequest),
                        delegate(Stream requestStream)
                        {
                            try
                            {
                                requestStream.Write(postRequest.ContentData, 0, postRequest.ContentData.Length);
                                // Closing the stream completes the body. This must happen before
                                // GetResponse is called.
                                requestStream.Close();
                            }
                            catch (Exception exception)
                            {
                                ProcessException(exception, responseMsg);
                            }
                        },
                        delegate(Exception e)
                        {
                            ProcessException(e, responseMsg);
                        }
                    );
                }

                yield return Arbiter.Choice(
                    ApmToCcrAdapters.GetResponse(myRequest),
                    delegate(WebResponse wr)
                        {
                            // The response is already closed when ParseResultPage runs, because
                            // ExtractPageTextFromResponse closes it.
                            ParseResultPage(requestMsg, ExtractPageTextFromResponse(wr), responseMsg, internalResponseMsg);
                        },
                    delegate(Exception e)
                        {
                            ProcessException(e, responseMsg);
                        }
                );

                // Runs for both success and failure, so a 401 can be checked against the unit's
                // WWW-Authenticate header.
                VerifyAuthenticationScheme(requestMsg, responseMsg, myRequest);                
            }
        }

        /// <summary>
        /// Reads the whole body and decodes it as ASCII, so any byte above 127 becomes '?'.
        /// Decoding chunk by chunk is safe because ASCII uses one byte per character.
        /// </summary>
        protected static String ExtractPageTextFromResponse(WebResponse response)
        {
            StringBuilder content = new StringBuilder();
            try
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    int bytesRead = 0;
                    var buffer = new byte[8192];
                    //There may be more data after the first read!
                    do
                    {
                        // Read may return fewer bytes than the buffer holds. Only a return of 0
                        // marks the end of the stream.
                        bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                        if (bytesRead != 0)
                            content.Append(System.Text.Encoding.ASCII.GetString(buffer, 0, bytesRead));
                    } while (bytesRead > 0);
                }
            }
            catch (WebException ex)
            {
                // A WebException while reading gives an empty page, not a partial one. Other
                // exception types propagate after the response is closed.
                content.Clear();
                content.AppendLine("Web exception occurred when trying to get web page. This should not have happened.");
                content.Append(String.Format("Exception: {0}", ex.Message));
                content.Clear();
            }
            finally
            {
                // The response is always closed here, so callers must not use it after this method
                // returns.
                response.Close();
            }

            return content.ToString();
        }

        /// <summary>
        /// Does nothing by default. Drivers that use the HttpResponseMsg overloads must override
        /// this, or the response stays unchanged on success.
        /// </summary>
        protected virtual void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
        }

        /// <summary>
        /// Process the work needed when an <see cref="Exception"/> is encountered in an HTTP request.
        /// </summary>
        protected virtual void ProcessException(Exception exception, ResponseMsg responseMsg)
        {
            // Any exception that is not a WebException is reported as DriverInternalError.
            StatusCode statusCode = StatusCode.DriverInternalError;
            
            // Processing the exception may differ from one driver to another.
            WebException webException = exception as WebException;
            if (webException != null)
            {
                switch (webException.Status)
                {
                    // Refused connections and aborted requests are reported the same way as
                    // timeouts.
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.RequestCanceled:
                    case WebExceptionStatus.Timeout:
                        statusCode = StatusCode.RequestTimeout;
                        break;
                    case WebExceptionStatus.ProtocolError:
                        // The HTTP code is found by searching the exception message text. A
                        // message containing "404" maps to NotInstalled, and one containing "401"
                        // maps to Unauthorized.
                        if (webException.Message.Contains("404"))
                            statusCode = StatusCode.NotInstalled;
                        else if (webException.Message.Contains("401"))
                            statusCode = StatusCode.Unauthorized;
                        else
                            statusCode = StatusCode.DriverInternalError;
                        break;
                    default:
                        statusCode = StatusCode.DriverInternalError;
                        break;
                }
            }
            
            responseMsg.SetErrorInfo(statusCode, exception.Message);
            // This is null for exceptions that are not WebExceptions. It replaces any earlier
            // value, and VerifyAuthenticationScheme relies on it.
            responseMsg.Exception = webException;
        }

        /// <summary>
        /// Verifies if the unit in the response requires a different authentication scheme than the connection parameters.
        /// In the case where the unit requires a less-secure connection when the connection parameters refuse it, a different
        /// message is sent to the Sdk.
        /// This may be used by some drivers to switch to the basic authentication scheme before discovering the unit.
        /// </summary>
        protected virtual void VerifyAuthenticationScheme(RequestMsg requestMsg, ResponseMsg responseMsg, HttpWebRequest httpRequest)
        {
            ConnectParams connectParams = requestMsg.ConnectParams;
            AuthenticationScheme authScheme = (AuthenticationScheme)connectParams.AuthScheme;
            bool refuseUnsecureAuth = connectParams.RefuseUnsecureAuth;

            // Special case first:
            // If the request fails since the driver requires digest authentication,
            // then the error might be because the unit doesn't support digest authentication.
            if (responseMsg.ResponseParams.StatusCode == StatusCode.Unauthorized &&
                (refuseUnsecureAuth || authScheme == AuthenticationScheme.Digest))
            {
                // We need the WebException to verify.
                var webException = responseMsg.Exception as WebException;
                // AccessDenied can also come from another source with no WebException. In that
                // case the status is left as AccessDenied.
                if (webException == null)
                {
                    return;
                }

                // Check if the unit supports other authentication schemes.
                var supportedAuthSchemes = webException.Response.Headers[HttpHeaderAuthenticate];

                // If unit doesn't support digest but supports basic then send an error response.
                if (!string.IsNullOrEmpty(supportedAuthSchemes) &&
                    !supportedAuthSchemes.Contains(AuthenticationSchemeDigest) &&
                    supportedAuthSchemes.Contains(AuthenticationSchemeBasic))
                {
                    // This replaces AccessDenied only when the challenge offers Basic and not
                    // Digest. For example, "Basic realm=x" gives UnsecureConnectionRefused, while
                    // "Digest realm=x, Basic realm=x" stays AccessDenied. The Contains checks are
                    // case-sensitive.
                    responseMsg.SetErrorInfo(StatusCode.UnsecureConnectionRefused, "Refusing to connect to this unit because the connection is not secure.");
                }
                return;
            }

            // Second part:
            // Retrieve the authentication scheme used for the connection and check if it is superior or not to the one we are using.
            if (connectParams.AuthScheme != (UInt32)AuthenticationScheme.Digest)
            {
                // This reads the Authorization header the request actually sent after negotiating
                // with the unit, not the configured scheme.
                string finalAuthSchemes = httpRequest.Headers[HttpHeaderAuthorization];
                if (!string.IsNullOrEmpty(finalAuthSchemes))
                {
                    var finalAuthScheme = AuthenticationScheme.Anonymous;
                    // Digest has a higher security level than Basic
                    if (finalAuthSchemes.Contains(AuthenticationSchemeDigest))
                    {
                        finalAuthScheme = AuthenticationScheme.Digest;
                    }
                    else if (finalAuthSchemes.Contains(AuthenticationSchemeBasic))
                    {
                        finalAuthScheme = AuthenticationScheme.Basic;
                    }

                    // A higher level was used. Tell the Sdk to update our credentials.
                    if (connectParams.AuthScheme < (UInt32)finalAuthScheme)
                    {
                        responseMsg.BetterAuthScheme = (UInt32)finalAuthScheme;
                        // The upgrade is also written into these connection parameters, so
                        // requests that reuse them ask for the stronger scheme.
                        connectParams.AuthScheme = (UInt32)finalAuthScheme;
                    }
                }
            }
        }
    }
}
