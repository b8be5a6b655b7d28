/*
 * Adapts the HTTP page retriever to the unit's reply format. CreateRequest takes the base request
 * and turns off keep-alive. ParseResultPage reads the reply as lowercased key=value lines until an
 * end line. Status, error and reboot keys set error information on the response returned to the
 * caller. For read requests, keys starting with the value prefix become parameter pairs appended
 * to the internal Canon response. Any exception during parsing goes to ProcessException.
 */
using System;
using System.Net;
using UnitDriverBase;
using UnitDriverCommon;

namespace CanonUnitDriver
{
    class CanonHttpPageRetriever : HttpPageRetriever
    {
        #region Api Constants
        // Implementation of Canon HTTP API
        const string CANON_API_STATUS = @"status";
        const string CANON_API_SERVERERROR = @"servererror";
        const string CANON_API_SETTINGERROR = @"settingerror";
        const string CANON_API_REBOOT = @"reboot";

        const string CANON_API_VAL = @"val";
        const string CANON_API_END = @"end";

        const int CANON_API_STATUS_NOERROR = 0;
        const int CANON_API_STATUS_SERVERERROR = 1;
        const int CANON_API_STATUS_SETTINGERROR = 2;

        const string CANON_API_SETTINGERROR_ILLEGALCOMBINATION = @"c005";
        const string CANON_API_REBOOT_NOTREQUIRED = @"0";
        const string CANON_API_REBOOT_REQUIRED = @"1";
        #endregion


        /// <summary>
        /// Create Http request with CANON parameters
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="connectParams"></param>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        protected override HttpWebRequest CreateRequest(Uri requestUri, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            HttpWebRequest request = base.CreateRequest(requestUri, connectParams, responseMsg);

            // The base may return null, so keep-alive is only changed on a real request. With it
            // off, the connection is closed after each response rather than reused.
            if (request != null)
            {
                request.KeepAlive = false;
            }

            return request;
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            // Forwards with null as the internal response object.
            ParseResultPage(requestMsg, page, responseMsg, null);
        }

        /// <summary>
        /// Lets callers inside the assembly supply their own internal response to the four-argument
        /// parse.
        /// </summary>
        internal void ParseResultPage_TestAccessor(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            ParseResultPage(requestMsg, page, responseMsg, internalResponseMsg);
        }

        /// <summary>
        /// Parse the key=value answer page and return MsgResponse (object or codes)
        /// </summary>
        /// <param name="requestMsg">The request as converted to MsgRequest</param>
        /// <param name="page">The answer from the unit</param>
        /// <param name="responseMsg">The object returned to the user's callback</param>
        /// <param name="internalResponseMsg">An internal response object to hold msg parameters obtained from a read operation</param>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // An empty or null page stops here, before any cast or split.
                if (String.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "ParseResultPage: Received and empty answer form the unit");
                    return;
                }

                // Lowercasing makes keys and values match the lowercase constants, so "Status=2"
                // is read as status 2. Values stored from read replies are lowercased too, e.g.
                // "ON" becomes "on".
                page = page.ToLower();

                // Both this cast and the request cast must succeed. A null or differently typed
                // object stops parsing with DriverInternalError before any line is read.
                CanonHttpResponseMsg canonInternalResponseMsg = internalResponseMsg as CanonHttpResponseMsg;
                if (canonInternalResponseMsg == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"Response message could not be converted to CanonHttpResponseMsg.");
                    return;
                }

                CanonHttpRequestMsg canonRequestMsg = requestMsg as CanonHttpRequestMsg;
                if (canonRequestMsg == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"Request message could not be converted to CanonHttpRequestMsg.");
                    return;
                }

                // Stays 0 until a status line is seen, so an error line that comes before the
                // status line counts as not matching.
                int statusCode = 0;
                // Only '\n' separates lines, and blank lines are dropped.
                string[] pageLines = page.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in pageLines)
                {
                    // Lines after the end line are ignored, and any error already set on the
                    // response is kept.
                    if (line == CANON_API_END)
                    {
                        return;
                    }

                    // Splitting at the first '=' only keeps '=' inside values: "a=b=c" gives key
                    // "a" and value "b=c". A line with no '=' stops parsing with an error.
                    string[] pair = line.Split(new[] { '=' }, 2);
                    if (pair.Length < 2)
                    {
                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Could not decode answer:" + line);
                        return;
                    }

                    string key = pair[0];
                    string value = pair[1];
                    switch (key)
                    {
                        case CANON_API_STATUS:
                            // An unparsable status stops parsing at once.
                            if (!int.TryParse(value, out statusCode))
                            {
                                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"In http response, status value could not be parsed.");
                                return;
                            }
                            break;
                        case CANON_API_SERVERERROR:
                            // Both branches set an error; the status only picks the message.
                            // Parsing continues after it.
                            if (statusCode == CANON_API_STATUS_SERVERERROR)
                            {
                                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"Received a server error.");
                            }
                            else
                            {
                                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"Received a server error, but status does not correspond.");
                            }
                            break;
                        case CANON_API_SETTINGERROR:
                            // Only status 2 together with the illegal-combination code maps to
                            // UnrecognizedParameter. The message lists the request's pairs through
                            // the list's ToString, e.g. "[Param:1;]". Other codes under status 2
                            // give a generic setting error.
                            if (statusCode == CANON_API_STATUS_SETTINGERROR)
                            {
                                if (value == CANON_API_SETTINGERROR_ILLEGALCOMBINATION)
                                {
                                    responseMsg.SetErrorInfo(StatusCode.UnrecognizedParameter, @"Request : [" + canonRequestMsg.ParamValueList.ToString() + "] cannot complete.");
                                }
                                else
                                {
                                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"Received a setting error.");
                                }
                            }
                            else
                            {
                                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, @"Received a setting error, but status does not correspond.");
                            }
                            break;
                        case CANON_API_REBOOT:
                            // Only "1" flags UnitNeedsReboot; "0" or any other value leaves the
                            // response unchanged.
                            if (value == CANON_API_REBOOT_REQUIRED)
                            {
                                responseMsg.SetErrorInfo(StatusCode.UnitNeedsReboot, @"Unit needs to reboot.");
                            }
                            break;
                        default:
                            // For write requests every other key is ignored, as are read keys that
                            // lack the value prefix.
                            if (canonRequestMsg.Action == CanonMsgAction.Read && key.StartsWith(CANON_API_VAL))
                            {
                                // After the prefix is stripped, "valab-2" splits into "ab" and
                                // "2": it is looked up as "ab-", and "2" goes to Build as the
                                // extra argument. "valxy" is looked up as "xy", and pieces past
                                // the second are unused. A bare "val" leaves an empty array, and
                                // the indexing exception goes to ProcessException.
                                string[] stringParams = key.Substring(CANON_API_VAL.Length).Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                if (stringParams.Length > 1)
                                {
                                    canonInternalResponseMsg.ParamValuePairList.Add(CanonParamValuePairBuilder.Build(CanonParamsConverter.Instance.GetParameterEnum(stringParams[0] + @"-"), value, stringParams[1]));
                                }
                                else
                                {
                                    canonInternalResponseMsg.ParamValuePairList.Add(CanonParamValuePairBuilder.Build(CanonParamsConverter.Instance.GetParameterEnum(stringParams[0]), value));
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the parameter lookup, Build or the casts' later use, and
                // reports them on responseMsg.
                ProcessException(ex, responseMsg);
            }
        }
    }
}
