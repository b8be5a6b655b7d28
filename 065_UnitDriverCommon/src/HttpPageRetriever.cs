/*
 * Base class for fetching a page over HTTP with HttpWebRequest and turning the reply into results
 * on an IResponseMsg. CreateRequest builds the request with credentials, keep-alive, an optional
 * cookie and fixed timeouts. The GetWebPageAsync overloads send it, as a POST when the request
 * message carries content, read the body as ASCII text through ExtractPageTextFromResponse and
 * pass it to a ParseResultPage overload supplied by derived classes. Failures are not thrown to
 * the caller but recorded on the response message through
 * HttpPageRetrieverHelpers.ProcessException, and VerifyAuthenticationScheme then checks the
 * authentication that was used.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;

namespace UnitDriverCommon.Tasks
{
	/// <summary>
	/// HttpPageRetriever class. Used to get http pages from web servers.
	/// </summary>
	public abstract class HttpPageRetriever : IHttpPageRetriever
	{
		/// <summary>
		/// Used as HttpWebRequest.Timeout in milliseconds (10 s); the 60 s value below bounds
		/// stream reads and writes.
		/// </summary>
		private const int m_httpRequestTimeoutValue = 10000;

		private const int m_readWriteTimeoutValue = 60000;

		public int HttpRequestTimeout
		{
			get { return m_httpRequestTimeoutValue; }
		}

		public int ReadWriteTimeout
		{
			get { return m_readWriteTimeoutValue; }
		}

		public async Task GetWebPageAsync(IRequestMsg requestMsg, IResponseMsg responseMsg, CancellationToken ct)
		{
			var myRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg);
			// CreateRequest returns null after recording an error on responseMsg, and in that case
			// nothing is sent.
			if (myRequest != null)
			{
				try
				{
					using (var response = await myRequest.GetResponseAsync().WithCancellation(ct).ConfigureAwait(false))
					{
						ParseResultPage(requestMsg, ExtractPageTextFromResponse(response), responseMsg);
					}
				}
				catch (Exception e)
				{
					HttpPageRetrieverHelpers.ProcessException(e, responseMsg);
				}
				// Runs even after a failure, because the authentication check depends on the
				// Unauthorized status that ProcessException sets.
				HttpPageRetrieverHelpers.VerifyAuthenticationScheme(requestMsg, responseMsg, myRequest.Headers);
			}
		}

		public virtual Task GetWebPageAsync(IRequestMsg requestMsg, IResponseMsg responseMsg, IHttpResponseMsg internalResponseMsg, bool keepAlive, CancellationToken ct)
		{
			var myRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, keepAlive);
			return GetWebPageAsync(requestMsg, responseMsg, internalResponseMsg, myRequest, ct);
		}

		public virtual Task GetWebPageAsync(IRequestMsg requestMsg, IResponseMsg responseMsg, IHttpResponseMsg internalResponseMsg, CancellationToken ct)
		{
			return GetWebPageAsync(requestMsg, responseMsg, internalResponseMsg, true, ct);
		}

		protected static string ExtractPageTextFromResponse(WebResponse response)
		{
			var resultPage = new StringBuilder();
			try
			{
				using (var stream = response.GetResponseStream())
				{
					var bytesRead = 0;
					// Reads in 8 KB chunks until Read returns 0, decoding each chunk as ASCII, so
					// bytes above 0x7F become '?'. A null stream leaves bytesRead at 0, which ends
					// the loop with an empty page.
					var buffer = new byte[0x2000];
					do
					{
						if (stream != null)
						{
							bytesRead = stream.Read(buffer, 0, buffer.Length);
						}
						if (bytesRead != 0)
						{
							resultPage.Append(Encoding.ASCII.GetString(buffer, 0, bytesRead));
						}
					}
					while (bytesRead > 0);
				};
			}
			catch (WebException e)
			{
				resultPage.Clear();
				resultPage.AppendLine("Web exception occurred when trying to get web page. This should not have happened.");
				resultPage.Append(string.Format("Exception: {0}", e.Message));
				resultPage.Clear();
			}
			finally
			{
				response.Close();
			}
			return resultPage.ToString();
		}

		protected abstract void ParseResultPage(IRequestMsg requestMsg, string page, IResponseMsg responseMsg);

		protected virtual HttpWebRequest CreateRequest(Uri requestUri, ConnectParams connectParams, IResponseMsg responseMsg)
		{
			return CreateRequest(requestUri, connectParams, responseMsg, true);
		}

		protected virtual HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, IResponseMsg responseMsg, bool keepAlive)
		{
			return CreateRequest(requestURI, connectParams, responseMsg, keepAlive, null);
		}

		protected virtual HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, IResponseMsg responseMsg, bool keepAlive, Cookie cookie)
		{
			HttpWebRequest myRequest = null;
			try
			{
				// Credentials start as a plain NetworkCredential. When Digest is configured or
				// unsecure authentication must be refused, they are registered in a
				// CredentialCache for this URI under Digest only, so they are not offered in
				// answer to a Basic challenge.
				ICredentials myCredentials = new NetworkCredential(connectParams.UserName, connectParams.Password);
				if (connectParams.RefuseUnsecureAuth || connectParams.AuthScheme == (uint)AuthenticationScheme.Digest)
				{
					var credentialsCache = new CredentialCache
					{
						{requestURI, HttpPageRetrieverHelpers.AuthenticationSchemeDigest, myCredentials as NetworkCredential}
					};
					myCredentials = credentialsCache;
				}
				myRequest = (HttpWebRequest)WebRequest.Create(requestURI);
				myRequest.Credentials = myCredentials;
				myRequest.KeepAlive = keepAlive;
				if (cookie != null)
				{
					myRequest.CookieContainer = new CookieContainer();
					myRequest.CookieContainer.Add(cookie);
				}
				myRequest.Timeout = HttpRequestTimeout;
				myRequest.ReadWriteTimeout = ReadWriteTimeout;
				// PreAuthenticate makes later requests send the Authorization header after the
				// first successful authentication; it is off only for Anonymous.
				myRequest.PreAuthenticate = connectParams.AuthScheme != (uint)AuthenticationScheme.Anonymous;
			}
			catch (Exception e)
			{
				HttpPageRetrieverHelpers.ProcessException(e, responseMsg);
			}
			return myRequest;
		}

		protected virtual HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, IResponseMsg responseMsg, Cookie cookie)
		{
			return CreateRequest(requestURI, connectParams, responseMsg, true, cookie);
		}

		protected virtual async Task GetWebPageAsync(IRequestMsg requestMsg, IResponseMsg responseMsg, IHttpResponseMsg internalResponseMsg, HttpWebRequest myRequest, CancellationToken ct)
		{
			// Nothing is sent when request creation failed or cancellation was already requested.
			// Beyond this point the token is only checked between steps and passed to the body
			// write.
			if (myRequest == null || ct.IsCancellationRequested)
			{
				return;
			}
			var postRequest = requestMsg as IHttpPostRequestMsg;
			if (postRequest != null)
			{
				myRequest.Method = "POST";
				myRequest.ContentType = postRequest.ContentType;
				// ContentLength has to be set before the request stream is opened.
				myRequest.ContentLength = postRequest.ContentData.Length;
				try
				{
					using (var requestStream = await myRequest.GetRequestStreamAsync().ConfigureAwait(false))
					{
						await requestStream.WriteAsync(postRequest.ContentData, 0, postRequest.ContentData.Length, ct).ConfigureAwait(false);
					}
				}
				catch (Exception e)
				{
					// A failed body write is recorded here, yet the response is still requested
					// below.
					HttpPageRetrieverHelpers.ProcessException(e, responseMsg);
				}
			}
			if (ct.IsCancellationRequested)
			{
				return;
			}
			try
			{
				using (var response = await myRequest.GetResponseAsync().ConfigureAwait(false))
				{
					ParseResultPage(requestMsg, ExtractPageTextFromResponse(response), responseMsg, internalResponseMsg);
				}
			}
			catch (Exception e)
			{
				HttpPageRetrieverHelpers.ProcessException(e, responseMsg);
			}
			if (ct.IsCancellationRequested)
			{
				return;
			}
			HttpPageRetrieverHelpers.VerifyAuthenticationScheme(requestMsg, responseMsg, myRequest.Headers);
		}

		/// <summary>
		/// The default does nothing, so derived classes that use the IHttpResponseMsg overloads
		/// must override it to get any results.
		/// </summary>
		protected virtual void ParseResultPage(IRequestMsg requestMsg, string page, IResponseMsg responseMsg, IHttpResponseMsg internalResponseMsg)
		{
			
		}
	}
}
