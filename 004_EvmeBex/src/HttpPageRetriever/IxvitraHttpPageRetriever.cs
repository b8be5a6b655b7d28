/*
 * Fetches a unit's MAC address over HTTP and turns it into a GUID. GetMacAddress sends a
 * FetchMacAddress request through the base SendRequestMsg, wrapped in a SafeIterativeTask. The
 * four-argument ParseResultPage pulls the MAC out of the returned page and adds it to the
 * IxvitraHttpResponseMsg list. GetMacAddress then reads that list and sets the GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvmeBex.HttpPageRetriever
{
    class IxvitraHttpPageRetriever : UnitDriverBase.HttpPageRetriever
    {
        /// <summary>
        /// A colon-separated MAC such as "00:11:22:33:44:55" is 17 characters; a value of any other
        /// length is not stored.
        /// </summary>
        private const int MAC_LENGTH = 17;

        /// <summary>
        /// Compared against a lowercased line, so "macAddress" or "MACADDRESS" in the page both
        /// match.
        /// </summary>
        private const string STR_MAC_ADDRESS = "macaddress";

        public IEnumerator<ITask> GetMacAddress(ResponseMsg responseMsg, ConnectParams connectParams, uint driverGuidDisambiguator, GuidWrapper wrapper)
        {
            var internalResponseMsg = new IxvitraHttpResponseMsg();
            yield return new SafeIterativeTask(
            () => SendRequestMsg(responseMsg, internalResponseMsg,
                       (out RequestMsg msg) =>
                       {
                           msg = new IxvitraHttpRequestMsg(connectParams, IxvitraMsgAction.FetchMacAddress);
                       }
                   )
            );

            // An OK response with no MAC pair leaves wrapper.Guid unchanged and reports no error.
            if (responseMsg.IsOk())
            {
                IxvitraMsgParamValuePair mac = internalResponseMsg.ParamValuePairList.Find(IxvitraMsgParam.MacAddress);
                if (mac != null)
                    wrapper.Guid = CommonGuidHelpers.GenerateGuidFromMacAddr(driverGuidDisambiguator, mac.Value);
            }
            else
            {
                // Replaces whatever error the request or the parse already set with this single
                // message.
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Couldn't retrieve MAC address from the unit.");
                yield break;
            }
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            // Passes a null internal response, so this overload only reports an empty page and
            // otherwise returns at the type check without parsing.
            ParseResultPage(requestMsg, page, responseMsg, null);
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                if (String.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "ParseResultPage: Received an empty answer from the unit");
                    return;
                }

                var ixvitraRequestMsg = requestMsg as IxvitraHttpRequestMsg;
                var ixvitraRsponseMsg = internalResponseMsg as IxvitraHttpResponseMsg;

                // Without both Ixvitra types there is nowhere to store the MAC, so the page is
                // ignored and no error is set.
                if (ixvitraRequestMsg == null || ixvitraRsponseMsg == null)
                    return;

                // For a page line like macAddress = "00:11:22:33:44:55"; this picks the first
                // non-empty line that contains "macaddress" in any case and at least one double
                // quote.
                var lines = page.Split(new[] { "\r\n", "\n\r", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(s => s.ToLower().Contains(STR_MAC_ADDRESS) && s.Contains("\""));
                if (lines == null)
                {
                    responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "Failed to retrieve MAC address");
                    return;
                }

                // Index 1 is the text after the first quote and up to the next one, e.g.
                // 00:11:22:33:44:55 from the line above.
                var mac = lines.Split(new[] { "\"" }, StringSplitOptions.None)[1];
                if (MAC_LENGTH == mac.Length)
                {
                    ixvitraRsponseMsg.ParamValuePairList.Add(ParamValuePairBuilder<IxvitraMsgParam, IxvitraMsgParamValuePair>.Build(IxvitraMsgParam.MacAddress, mac));
                }
            }
            catch(Exception e)
            {
                // Any exception here, such as from a malformed line, is handed to the base handler
                // with the response message.
                ProcessException(e, responseMsg);
            }
        }
    }
}
