/*
 * Turns a device's HTTP reply into a status code and, when the caller supplies a DrasaNo response
 * message, a list of parameter/value pairs. Each line of the page that ends in "<BR>" is matched
 * as either "name=value&code text<BR>" or "name&code text<BR>". Accepted codes add a pair, error
 * codes overwrite the status, and any exception is passed to ProcessException.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using System.Timers;
using System.Globalization;

namespace TelroVex
{
	internal class DrasaNoHttpPageRetriever : HttpPageRetriever
	{
		
		protected override System.Net.HttpWebRequest CreateRequest(Uri requestURI, ConnectParams connectParams, ResponseMsg responseMsg)
		{
			// Let's call the parent method
			HttpWebRequest request = base.CreateRequest(requestURI,connectParams,responseMsg);

			if ( request != null )
			{
				// The base request is kept, but each request made here asks for its connection to
				// be closed after the response instead of reused.
				request.KeepAlive = false;
			}

			return request;
		}
		
		protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
		{
			// With no internal response message, OK and ACCEPTED lines find no list to fill and
			// are skipped, so this overload only sets the status code.
			ParseResultPage(requestMsg, page, responseMsg, null);
		}
		
		protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
		{
			try
			{
				int resultCode = 0;
				string currentParamName;
				string currentParamValueName;
				string result;
				// The status starts as OK. OK lines never reset it, so the last error line on the
				// page decides the final status.
				responseMsg.ResponseParams.StatusCode = StatusCode.OK;
				
				// Example: "imgsize=640x480&200 OK<BR>" fills groups 1–4 with imgsize, 640x480,
				// 200 and OK. "cam&200 OK<BR>" misses the first alternative and fills groups 5–7
				// instead.
				const string strRegExRangedValue = @"(.+)=(.+)&(\d+) (.+)<BR>|(.+)&(\d+) (.+)<BR>";
				
				foreach(Match match in Regex.Matches(page, strRegExRangedValue, RegexOptions.IgnoreCase))
				{
					if (match.Success)
					{
						// An empty group 1 means the second alternative matched, which has no
						// value part.
						if (match.Groups[1].Length != 0)
						{
							currentParamName = match.Groups[1].Value;
							currentParamValueName = match.Groups[2].Value;
							// A digit run too long for an int makes int.Parse throw, which ends
							// parsing through the catch below.
							resultCode = int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
							result = match.Groups[4].Value;
						}
						else
						{
							currentParamName = match.Groups[5].Value;
							currentParamValueName = String.Empty;
							resultCode = int.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture);
							result = match.Groups[7].Value;
						}
					}
					else
					{
						continue;
					}
					
					switch(resultCode)
					{
						case (int)ResultCode.OK:
						case (int)ResultCode.ACCEPTED:
						{
							DrasaNoHttpResponseMsg msg = (internalResponseMsg as DrasaNoHttpResponseMsg);
							if (msg == null)
							{
								continue;
							}
							msg.ParamValuePairList.Add(ParamValuePairBuilder<EDrasaNoRtspMsgParam, DrasaNoMsgParamValuePair>.Build(
									DrasaNoParamsConverter.Instance.GetParameterEnum(currentParamName),
									currentParamValueName));
							
							break;
						}
							
						case (int)ResultCode.UNABLE_TO_PROCESS:
						case (int)ResultCode.NOT_ADMITTED:
						{
							responseMsg.ResponseParams.StatusCode = StatusCode.ValueOutOfRange;
							
							break;
						}
						default:
						{
							responseMsg.ResponseParams.StatusCode = StatusCode.DriverInternalError;
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				ProcessException(ex, responseMsg);
			}
		}
	}
}
