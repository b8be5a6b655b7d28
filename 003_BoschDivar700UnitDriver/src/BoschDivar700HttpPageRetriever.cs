/*
 * Fetches a unit's HTTP page asynchronously under CCR and turns the reply into parameter/value
 * pairs. GetWebPage builds the request, waits on a Choice between the response and an exception,
 * and passes the extracted page text to the four-argument ParseResultPage. Failures go to
 * ProcessException, which receives responseMsg. The three-argument override forwards a null
 * internal message, which ends in NotImplemented status.
 */
using System;
using System.Net;
using System.Collections.Generic; 

using Microsoft.Ccr.Core;

using UnitDriverBase; 
using UnitDriverCommon;
using UnitDriverBase.CCR;

namespace BoschDivar700UnitDriver
{
	class BoschDivar700HttpPageRetriever : HttpPageRetriever
	{
        public IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            HttpWebRequest httpWebRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg);

            // If CreateRequest returns null, the iterator ends without yielding and leaves
            // responseMsg as CreateRequest left it.
            if (httpWebRequest != null)
            {
                yield return Arbiter.Choice(
                    ApmToCcrAdapters.GetResponse(httpWebRequest),
                    delegate(WebResponse wr)
                    {
                        ParseResultPage(requestMsg, ExtractPageTextFromResponse(wr), responseMsg, internalResponseMsg);
                    }, 
                    delegate(Exception e)
                    {
                        ProcessException(e, responseMsg);
                    }                   
                );
            }
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            ParseResultPage(requestMsg, page, responseMsg, null);
        }

        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // OK is set first and is downgraded only when the internal message is not the
                // Bosch type. A parse exception goes to ProcessException instead.
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;

                // A null or differently typed internal message yields null here, because the cast
                // uses as.
                BoschDivar700HttpResponseMsg response = internalResponseMsg as BoschDivar700HttpResponseMsg;

                if (response != null)
                {
                    BoschDivar700MsgParamValuePairList paramValuePair = BoschDivar700MsgHelpers.ParseResponseParameters(page);
                    response.ParamValuePairList = paramValuePair;
                }
                else
                {
                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                }
            }
            catch (Exception e)
            {
                ProcessException(e, responseMsg);
            }
        }
    }
}
