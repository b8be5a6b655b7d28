/*
 * Maps HTTP request failures to StatusCode values on a response message, then checks after a
 * request whether the authentication scheme fits the connection settings. ProcessException
 * classifies the exception. VerifyAuthenticationScheme relies on the Unauthorized status that
 * ProcessException sets to decide whether a Basic-only server must be refused.
 */
using System;
using System.Net;

namespace UnitDriverCommon
{
	public static class HttpPageRetrieverHelpers
	{
		public const string AuthenticationSchemeBasic = "Basic";

		public const string AuthenticationSchemeDigest = "Digest";

		public const string HttpHeaderAuthenticate = "WWW-Authenticate";

		public const string HttpHeaderAuthorization = "Authorization";

		public static void ProcessException(Exception exception, IResponseMsg responseMsg)
		{
			var result = StatusCode.UnknownError;
			var webEx = exception as WebException;
			if (webEx != null)
			{
				switch (webEx.Status)
				{
					case WebExceptionStatus.ConnectFailure:
					case WebExceptionStatus.RequestCanceled:
					case WebExceptionStatus.Timeout:
						result = StatusCode.RequestTimeout;
						break;
					case WebExceptionStatus.ProtocolError:
						// Protocol errors are told apart only by the status text in the exception
						// message, with 404 checked before 401; e.g. a message containing "(404)
						// Not Found" gives UnrecognizedUnit.
						if (webEx.Message.Contains("404"))
						{
							result = StatusCode.UnrecognizedUnit;
						}
						else if (webEx.Message.Contains("401"))
						{
							result = StatusCode.Unauthorized;
						}
						else
						{
							result = StatusCode.UnknownError;
						}
						break;
					default:
						result = StatusCode.UnknownError;
						break;
				}
			}
			responseMsg.SetErrorInfo(result, exception.Message);
			// Exception stays null for exceptions that are not WebExceptions, because webEx is
			// null in that case.
			responseMsg.Exception = webEx;
		}

		public static void VerifyAuthenticationScheme(IRequestMsg requestMsg, IResponseMsg responseMsg, WebHeaderCollection httpRequestHeaders)
		{
			ConnectParams connectParams = requestMsg.ConnectParams;
			var authScheme = (AuthenticationScheme) (int) connectParams.AuthScheme;
			var mustBeSecureConnection = connectParams.RefuseUnsecureAuth;
			// When Digest is required, a 401 whose WWW-Authenticate challenge offers Basic but not
			// Digest is turned into ForbiddenAuthScheme.
			if (responseMsg.ResponseParams.StatusCode == StatusCode.Unauthorized && (mustBeSecureConnection || authScheme == AuthenticationScheme.Digest))
			{
				var httpRequestAuthenticate = (responseMsg.Exception as WebException)?.Response.Headers[HttpHeaderAuthenticate];
				if (!string.IsNullOrEmpty(httpRequestAuthenticate) && !httpRequestAuthenticate.Contains(AuthenticationSchemeDigest) && httpRequestAuthenticate.Contains(AuthenticationSchemeBasic))
				{
					const string refuseUnsecureAuthMessage = "Refusing to connect to this unit because the connection is not secure.";
					responseMsg.SetErrorInfo(StatusCode.ForbiddenAuthScheme, refuseUnsecureAuthMessage);
				}
			}
			else if (connectParams.AuthScheme != (uint)AuthenticationScheme.Digest)
			{
				// Otherwise the Authorization header the request actually sent shows which scheme
				// was used. If that scheme's numeric value is above the configured one, it is
				// assigned to connectParams.AuthScheme and reported through BetterAuthScheme.
				var httpRequestAuthorization = httpRequestHeaders[HttpHeaderAuthorization];
				if (!string.IsNullOrEmpty(httpRequestAuthorization))
				{
					var usedAuthenticationScheme = AuthenticationScheme.Anonymous;
					if (httpRequestAuthorization.Contains(AuthenticationSchemeDigest))
					{
						usedAuthenticationScheme = AuthenticationScheme.Digest;
					}
					else if (httpRequestAuthorization.Contains(AuthenticationSchemeBasic))
					{
						usedAuthenticationScheme = AuthenticationScheme.Basic;
					}
					if (connectParams.AuthScheme < (uint)usedAuthenticationScheme)
					{
						responseMsg.BetterAuthScheme = (uint)usedAuthenticationScheme;
						connectParams.AuthScheme = (uint) usedAuthenticationScheme;
					}
				}
			}
		}
	}
}
