/*
 * Reads a Basler reply page and turns it into the response status and, for read requests, into
 * returned values. Each reply line of the form Name_index=value is matched by the regex, and its
 * index points back to the request pair at the same position in the request list, which supplies
 * the parameter and action. "Return" lines become new pairs on the internal response's list. Any
 * other state sets a status code or writes a trace for that parameter. Any exception raised while
 * parsing is passed to ProcessException.
 */
using System;
using System.Text.RegularExpressions;
using UnitDriverBase;
using BaslerUnitDriver.Exceptions;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    /// <summary>
    /// UnitDriver section that wraps message passing
    /// </summary>
    class BaslerHttpPageRetriever : HttpPageRetriever //necessary to parse return messages
    {
        /// <summary>
        /// Passing a null internal response means "Return" values are dropped: the `as` cast below
        /// yields null, so nothing is added.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            ParseResultPage(requestMsg, page, responseMsg, null);
        }
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // The status starts as OK, and each later non-Return match may overwrite it, so
                // the last match that sets a code decides the final status. A page with no matches
                // stays OK.
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;

                // Search for the response in the text stream
                string expression = "([A-Za-z]*)_(\\d+)*=(.*)";  // response format : Action_0=ok...
                // Group 1 is the letters before the underscore, group 2 the digits and group 3 the
                // rest of that line, because `.` stops at a newline. For example, "Return_0=640"
                // gives "Return", "0" and "640".
                MatchCollection matchCollection = Regex.Matches(page, expression, RegexOptions.IgnoreCase);

                foreach (Match matchResponse in matchCollection)
                {
                    if (matchResponse.Success)
                    {
                        string responseState = matchResponse.Groups[1].Value;

                        // The request must be a BaslerRequestMsg. Its pair list order is what
                        // gives each reply index its meaning.
                        BaslerMsgValuePairList paramValues = ((BaslerRequestMsg)requestMsg).ValuePairList;
                    
                        int index = Int32.Parse(matchResponse.Groups[2].Value);

                        EBaslerMsgParam id = EBaslerMsgParam.E_BaslerMsg_unknown;
                        EBaslerMsgAction msgAction = EBaslerMsgAction.NoAction;
                        // When the index is beyond the list's count, id stays E_BaslerMsg_unknown
                        // and the action NoAction. A non-Return state then reaches the default
                        // case and sets NotImplemented.
                        if (paramValues.Count >= index)
                        {
                            id = ((BaslerRequestMsg)requestMsg).ValuePairList[index].Param;
                            msgAction = ((BaslerRequestMsg)requestMsg).ValuePairList[index].MsgAction;
                        }

                        string responseMsgState = matchResponse.Groups[3].Value;

                        // This comparison is case-sensitive even though the regex ignores case.
                        if (responseState == "Return")
                        {
                            BaslerHttpResponseMsg responseMsgView = internalResponseMsg as BaslerHttpResponseMsg;
                            if (responseMsgView != null)
                            {
                                // Example: reply "Return_0=640" with pair 0 holding parameter P
                                // and action GetValue adds a pair built from P, GetValue and
                                // "640".
                                responseMsgView.ValuePairList.Add(BaslerParamValuePairBuilder.Build(id, msgAction, responseMsgState));
                            }
                        }
                        else
                        {
                            // Selector parameters leave the status unchanged, and the URL-end and
                            // quality/bit-rate cases only write a trace. The baud rate case
                            // reports ValueOutOfRange, and every other parameter, including the
                            // encoder type, reports NotImplemented.
                            switch (id)
                            {
                                case EBaslerMsgParam.E_BaslerMsg_stream_encoder_type:
                                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                                    break;
                                case EBaslerMsgParam.E_BaslerMsg_stream_selector:
                                case EBaslerMsgParam.E_BaslerMsg_iogroup_selector:
                                    break;
                                case EBaslerMsgParam.E_BaslerMsg_alarm_action_httpUrlEnd:
                                    DebugTrace.Warning(requestMsg.ConnectParams.IPv4, responseMsg.UnitGuid, "Firmware not supported");
                                    break;
                                case EBaslerMsgParam.E_BaslerMsg_serial_baud_rate:
                                    responseMsg.ResponseParams.StatusCode = StatusCode.ValueOutOfRange;
                                    break;
                                case EBaslerMsgParam.E_BaslerMsg_stream_quality:
                                case EBaslerMsgParam.E_BaslerMsg_stream_bit_rate:
                                    // For example, "Error_1=readonly" on a stream quality pair
                                    // writes an info trace and keeps the status.
                                    if (responseMsgState.Contains("readonly"))
                                    {
                                        DebugTrace.Info(requestMsg.ConnectParams.IPv4, responseMsg.UnitGuid, id + " was readonly");
                                    }
                                    else
                                    {
                                        DebugTrace.Warning(requestMsg.ConnectParams.IPv4, responseMsg.UnitGuid, id + " returned and exception: " + responseMsgState);
                                    }
                                    break;
                                default:
                                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ProcessException(e, responseMsg);
            }
        }

    }
}
