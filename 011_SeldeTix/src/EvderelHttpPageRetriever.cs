/*
 * Adapts the shared HTTP retriever to this camera. It turns off keep-alive on each request and
 * interprets the plain-text reply body. The status starts as OK and is overwritten by the first
 * line that counts as an error. For List requests and PTZ query requests, each "name=value" line
 * becomes a pair on the internal response message. For other actions, each line must be an
 * acknowledgement. Any exception is handed to ProcessException.
 */
namespace SeldeTix
{
    using System;
    using System.Net;

    using UnitDriverBase;

    using UnitDriverCommon;

    internal class EvderelHttpPageRetriever : HttpPageRetriever
    {
        protected override HttpWebRequest CreateRequest(Uri requestUri, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var httpRequest = base.CreateRequest(requestUri, connectParams, responseMsg);
            if (httpRequest != null)
            {
                // Each request is sent with KeepAlive off, so the connection is not reused.
                httpRequest.KeepAlive = false;
            }

            return httpRequest;
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            // With no internal response message, responseMessage is null, so any non-empty page is
            // reported as an invalid response.
            this.ParseResultPage(requestMsg, page, responseMsg, null);
        }

        /// <summary>
        /// Exposes the protected overload so tests can supply their own internal response message.
        /// </summary>
        internal void ParseResultPage_TestAccessor(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            this.ParseResultPage(requestMsg, page, responseMsg, internalResponseMsg);
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                var responseMessage = internalResponseMsg as EvderelHttpResponseMsg;
                var requestMessage = requestMsg as EvderelHttpRequestMsg;
                // Set before any check; each error path below overwrites it through SetErrorInfo
                // and returns at once.
                responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
                // An empty body is accepted only for Ptz, PtzConfig and Reboot; any other action
                // reports it as an invalid response.
                if (string.IsNullOrEmpty(page))
                {
                    // this is a success
                    if ((requestMessage.Action != EvderelMsgAction.Ptz)
                        && (requestMessage.Action != EvderelMsgAction.PtzConfig)
                        && (requestMessage.Action != EvderelMsgAction.Reboot))
                    {
                        responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidResponseFromUnit, "ParseResultPage: Received and empty answer from the unit");
                    }

                    return;
                }

                if ((responseMessage == null) || (requestMessage == null))
                {
                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidResponseFromUnit, page);
                    return;
                }

                var pageLines = page.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var pageRow in pageLines)
                {
                    // A line starting with '#' or "Error" is taken as an error report from the
                    // unit and ends parsing.
                    if (pageRow.StartsWith("#") || pageRow.StartsWith("Error"))
                    {
                        responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidResponseFromUnit, pageRow);
                        return;
                    }

                    if ((requestMessage.Action == EvderelMsgAction.List)
                        || ((requestMessage.Action == EvderelMsgAction.Ptz)
                            && requestMessage.Contains(EvderelMsgParam.PtzQuery)))
                    {
                        // Splits only at the first '=', so the value keeps any later '='. For
                        // example, "root.A.B=x=y" gives the name "A.B" and the value "x=y".
                        var assignmentParts = pageRow.Split(new[] { '=' }, 2);

                        if (assignmentParts.Length < 2)
                        {
                            responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidResponseFromUnit, "Could not decode answer:" + pageRow);
                            return;
                        }

                        var parameter = assignmentParts[0].Replace("root.", "").Trim();
                        var value = assignmentParts[1].Trim();
                        // "Motion.M" is 8 characters long, so index 8 is the zone digit. For
                        // example, "Motion.M3.Enabled" is stored with the format value 3, which
                        // keeps each zone as a separate pair. If that character is not a digit,
                        // the line falls through and is stored with no format values.
                        if (parameter.StartsWith("Motion.M") && parameter.EndsWith(".Enabled"))
                        {
                            int itemValue;
                            if (int.TryParse(parameter[8].ToString(), out itemValue))
                            {
                                responseMessage.Add(EvderelParamsConverter.Instance.GetParameterEnum(parameter), value, itemValue);
                                continue;
                            }
                        }

                        responseMessage.Add(EvderelParamsConverter.Instance.GetParameterEnum(parameter), value, new object[]{ });
                    }
                    else if (!pageRow.ToLower().Contains("ok") && !pageRow.ToLower().Contains("restart"))
                    {
                        responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidResponseFromUnit, "Parameter could not be set:" + pageRow);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                this.ProcessException(ex, responseMsg);
            }
        }
    }
}
