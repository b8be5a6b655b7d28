/*
 * Turns the unit's text reply to an HTTP request into a status on the response message and, when a
 * JVC-specific response object is supplied, into a list of parameter/value pairs. Each
 * "<BR>"-terminated line carrying a numeric code is split into parameter, optional value, code and
 * message, then handled according to its code. Any exception ends in the base class's exception
 * handling.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using UnitDriverBase;
using UnitDriverCommon;

namespace JVCUnitDriver
{
    internal class JVCHttpPageRetriever : HttpPageRetriever
    {
		//
		// Method
		//
		protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
		{
			// Without an internal response object, lines with success codes are skipped, so only
			// the status is filled in.
			ParseResultPage(requestMsg, page, responseMsg, null);
		}

		/// <summary>
		/// Exposes the protected four-argument overload to test code in the assembly.
		/// </summary>
		internal void ParseResultPage_TestAccessor(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
		{
			ParseResultPage(requestMsg, page, responseMsg, internalResponseMsg);
		}

		protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
		{
            try
            {
                // Starts as OK. Each error-coded line overwrites it, so the last error line
                // decides the final status, and a later success line does not reset it.
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;

				// The first alternative reads "param=value&code message<BR>" and the second reads
				// "param&code message<BR>". For example, "encode(1).bitrate=512&200 OK<BR>" gives
				// param encode(1).bitrate, value 512, code 200 and message OK.
				string pattern = @"(.+)=(.+)&(\d+) (.+)<BR>|(.+)&(\d+) (.+)<BR>";
				foreach(Match match in Regex.Matches(page, pattern, RegexOptions.IgnoreCase))
				{
					if(match.Success)
					{
						Int32 intCode = 0;
						String strMessage = String.Empty;
						String strParam = String.Empty;
						String strValue = String.Empty;

						// Group 1 is empty when the second alternative matched, so groups 5 to 7
						// hold the parts.
						if (match.Groups[1].Length > 0)
						{
							strParam = match.Groups[1].Value;
							strValue = match.Groups[2].Value;
							// A code too large for Int32 throws OverflowException, which the catch
							// below handles.
							intCode = Int32.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
							strMessage = match.Groups[4].Value;
						}
						else
						{
							strParam = match.Groups[5].Value;
							strValue = String.Empty;
							intCode = Int32.Parse(match.Groups[6].Value, CultureInfo.InvariantCulture);
							strMessage = match.Groups[7].Value;
						}

						switch (intCode)
						{
							case 200:
							case 202:
                                JVCHttpResponseMsg castInternalResponseMsg = internalResponseMsg as JVCHttpResponseMsg;
								if (castInternalResponseMsg == null)
								{
									// continue moves on to the next match and leaves the status
									// untouched.
									continue;
								}
                                castInternalResponseMsg.ParamValuePairList.Add(JVCParamValuePairBuilder.Build(JVCParamsConverter.instance.GetParameterEnum(strParam), strValue));
								break;
							case 451:
							case 461:
								responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
								break;
                            case 453:
                                responseMsg.SetErrorInfo(StatusCode.UnitBusy, "Unit reports \"Not Enough Bandwidth\" to change configuration parameter(s). Please try again.");
                                break;
                            default:
								responseMsg.ResponseParams.StatusCode = StatusCode.UnitError;
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				base.ProcessException(e, responseMsg);
			}
		}

    }
}
