/*
 * Sends an HTTP request to a device as a sequence of CCR tasks and turns the reply into Cisco
 * parameter/value pairs. GetWebPage builds the request through the base CreateRequest; for a POST
 * message it first writes the body, then waits for the response and passes its headers and page
 * text to the five-argument ParseResultPage. That overload sets the OK status and, when the
 * internal reply object is a CiscoHttpResponseMsg, appends one pair per header and then walks the
 * XML page recursively, adding a pair per leaf element. Exceptions raised while parsing go to
 * ProcessException with the caller's response message.
 */
namespace CiscoUnitDriver.HttpPageRetriever
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;

    using Microsoft.Ccr.Core;

    using UnitDriverBase;
    using UnitDriverBase.CCR;

    using UnitDriverCommon;

    /// <summary>
    /// Specific (for Cisco) http page retriever (client)
    /// </summary>
    public class CiscoHttpPageRetriever : UnitDriverBase.HttpPageRetriever
    {
        /// <summary>
        /// Iterator run by the CCR dispatcher: each yielded Arbiter.Choice suspends the method
        /// until the asynchronous call completes, then runs the success or the failure handler.
        /// </summary>
        public override IEnumerator<ITask> GetWebPage(
            RequestMsg requestMsg,
            ResponseMsg responseMsg,
            HttpResponseMsg internalResponseMsg)
        {
            var myRequest = this.CreateRequest(
                requestMsg.Uri,
                requestMsg.ConnectParams,
                responseMsg,
                true);

            // When CreateRequest gives null, no task is yielded and nothing is sent.
            if (myRequest != null)
            {
                // if POST request type processing request params
                var postRequest = requestMsg as HttpPostRequestMsg;
                if (postRequest != null)
                {
                    // Method, content type and length are set before the request stream is
                    // requested, because HttpWebRequest rejects these changes once the stream has
                    // been obtained.
                    myRequest.Method = WebRequestMethods.Http.Post;
                    myRequest.ContentType = postRequest.ContentType;
                    myRequest.ContentLength = postRequest.ContentData.Length;

                    // Fill in the POST body
                    yield return Arbiter.Choice(
                        ApmToCcrAdapters.GetRequestStream(myRequest),
                        requestStream =>
                        {
                            // Write data to body
                            requestStream.Write(
                                postRequest.ContentData,
                                0,
                                postRequest.ContentData.Length);

                            // Closing the stream finishes the body of ContentLength bytes before
                            // the response is requested.
                            requestStream.Close();
                        },
                        e => this.ProcessException(e, responseMsg));
                }

                // Get response from a target http
                yield return Arbiter.Choice(
                    ApmToCcrAdapters.GetResponse(myRequest),
                    wr => this.ParseResultPage(
                        requestMsg,
                        wr.Headers,
                        ExtractPageTextFromResponse(wr),
                        responseMsg,
                        internalResponseMsg),
                    e => this.ProcessException(e, responseMsg));
            }
        }
        

        /// <summary>
        /// The base's abstract page parser (its GetWebPage without a reply object): no headers and
        /// no internal response, so only the success status is set.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
            this.ParseResultPage(requestMsg, new WebHeaderCollection(), page, responseMsg, null);
        }

        /// <summary>
        /// The header collection is dropped here; the call forwards only the page and response with
        /// a null internal reply object.
        /// </summary>
        protected void ParseResultPage(
            RequestMsg requestMsg, 
            WebHeaderCollection header, 
            string page,
            ResponseMsg responseMsg)
        {
            this.ParseResultPage(requestMsg, page, responseMsg, (HttpResponseMsg)null);
        }

        /// <summary>
        /// Main parser, reached from GetWebPage with the response headers and page text.
        /// </summary>
        protected void ParseResultPage(
            RequestMsg requestMsg,
            WebHeaderCollection header,
            string page,
            ResponseMsg responseMsg,
            HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // OK is set before any parsing; an exception later in this block is handed to
                // ProcessException.
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;

                var cscResponseMsg = internalResponseMsg as CiscoHttpResponseMsg;

                // With a null internal reply or one of another type, only the status is set and
                // the page is not parsed.
                if (cscResponseMsg != null)
                {
                    // add headers to dom tree
                    foreach (string headerParamValue in header)
                    {
                        // Each header name is mapped to its enum value by the converter, so
                        // "Content-Length" becomes ContentLength, paired with that header's value.
                        cscResponseMsg.ParamValuePairList.Add(
                            CiscoParamValuePairBuilder.Build(
                                CiscoParamsConverter.Instance.GetParameterEnum(headerParamValue),
                                header[headerParamValue]));
                    }

                    // XDocument.Parse throws on an empty or malformed page, which the catch below
                    // handles; the document's Elements() yields just the root, whose children are
                    // then walked.
                    var xmlPage = XDocument.Parse(page).Elements();

                    foreach (XElement element in xmlPage)
                    {
                        this.ParseXmlResponse(
                            element,
                            cscResponseMsg.ParamValuePairList);
                    }
                }
            }
            catch (Exception e)
            {
                this.ProcessException(e, responseMsg);
            }
        }

        /// <summary>
        /// Recursive xml parsing 
        /// </summary>
        /// <param name="xmlResponse">XElement source</param>
        private void ParseXmlResponse(XElement xmlResponse, CiscoMsgParamValuePairList pairList)
        {
            // Only child elements are visited, so the text of the element passed in is never read
            // itself.
            foreach (XElement node in xmlResponse.Elements())
            {
                // An element with children is a container and is descended into; only leaves
                // become pairs.
                if (node.Elements().Any())
                {
                    this.ParseXmlResponse(node, pairList);
                }
                else
                {
                    // LocalName drops any XML namespace, so a prefixed element maps by its bare
                    // name.
                    var paramName = node.Name.LocalName;
                    var paramValue = node.Value;

                    var param = CiscoParamsConverter.Instance.GetParameterEnum(paramName);

                    // cisco xml may contain several same elements (e.g. for zoom)
                    // if it's not - parse
                    if (pairList.All(pair => pair.Param != param))
                    {
                        // Only the first value per parameter is kept; header pairs added earlier
                        // count too, so a later leaf with the same parameter is skipped.
                        pairList.Add(
                            CiscoParamValuePairBuilder.Build(
                                param,
                                paramValue));
                    }
                }
            }
        }
    }
}
