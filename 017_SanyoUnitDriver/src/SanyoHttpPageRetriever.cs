/*
 * Fetches a session cookie and the MAC address from the unit over HTTP, and turns the MAC into a
 * GUID. GetCookie and GetMacAddress each build a SanyoHttpRequestMsg for one action and run it as
 * a CCR iterator task. ParseResultPage then fills a fresh SanyoHttpResponseMsg with parameter
 * pairs chosen by that action. The cookie route parses the Set-Cookie header rather than the body,
 * while GetWebPage sends the stored cookie along with its request. Results return through objects
 * the caller owns: the Cookie is filled in place and the GUID travels in a GuidWrapper. Errors are
 * recorded on the shared ResponseMsg, which each method checks with IsOk between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverCommon;

namespace SanyoUnitDriver
{
    public class SanyoHttpPageRetriever : HttpPageRetriever
    {
        /// <summary>
        /// Length of a MAC written as six two-character fields joined by colons: 6 × 2 + 5 = 17.
        /// </summary>
        const int MAC_LENGTH = 17;

        #region Helper methods
        protected static string ExtractCookieFromResponse(WebResponse response)
        {
            // The header indexer gives null when the unit sends no Set-Cookie, and ParseResultPage
            // then reports that as an empty answer; the value is read before Close releases the
            // response.
            string cookieString = response.Headers["Set-Cookie"];
            response.Close();
            return cookieString;
        }
        #endregion

        #region Page retrieval
        // This gets the real cookie value
        protected virtual IEnumerator<ITask> GetCookieFromRequestMsg(ResponseMsg responseMsg,
            HttpResponseMsg internalResponse,
            FillMsg fillDelegate)
        {
            RequestMsg msg = null;
            try
            {
                // The caller's delegate builds the request; any exception it throws becomes an
                // UnknownError and ends the task before anything is sent.
                fillDelegate(out msg);
            }
            catch (Exception ex)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, ex.Message);
                yield break;
            }

            HttpWebRequest request = CreateRequest(msg.Uri, msg.ConnectParams, responseMsg);
            // Without a request object there is nothing to send, so the task ends here.
            if (null == request)
            {
                yield break;
            }

            // Get response
            yield return Arbiter.Choice(
                ApmToCcrAdapters.GetResponse(request),
                delegate(WebResponse wr)
                {
                    // Cookie is sent via header, not in body, so extract it from the response message first
                    ParseResultPage(msg, ExtractCookieFromResponse(wr), responseMsg, internalResponse);
                },
                delegate(Exception e)
                {
                    // Arbiter.Choice runs only one of the two handlers, so a failed request
                    // reaches ProcessException and never ParseResultPage.
                    ProcessException(e, responseMsg);
                }
                );
        }

        public override IEnumerator<ITask> GetWebPage(RequestMsg requestMsg,
            ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            
            // The cast requires a SanyoHttpRequestMsg; its Cookie, which is null unless one was
            // passed at construction, goes to CreateRequest so the session travels with the page
            // request.
            HttpWebRequest request = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, ((SanyoHttpRequestMsg)requestMsg).Cookie);
            if (request != null)
            {
                // Get response
                yield return Arbiter.Choice(ApmToCcrAdapters.GetResponse(request),
                    delegate(WebResponse webResponse) { ParseResultPage(requestMsg, ExtractPageTextFromResponse(webResponse), responseMsg, internalResponseMsg); },
                    delegate(Exception exception) { ProcessException(exception, responseMsg); });
            }
        }

        protected override void ParseResultPage(RequestMsg msg, String page, ResponseMsg responseMsg)
        {
            // With a null internal response the four-argument overload only checks for an empty
            // page, because the action switch needs a SanyoHttpResponseMsg to store pairs in.
            ParseResultPage(msg, page, responseMsg, null);
        }

        protected override void ParseResultPage(RequestMsg requestMsg, String page,
            ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            try
            {
                // This covers both a missing Set-Cookie header on the cookie route and an empty
                // body on the page route.
                if (string.IsNullOrEmpty(page))
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError,
                        "ParseResultPage: Received an empty answer from the unit");
                    return;
                }

                SanyoHttpRequestMsg sanyoRequestMsg = requestMsg as SanyoHttpRequestMsg;
                SanyoHttpResponseMsg sanyoResponseMsg = internalResponseMsg as SanyoHttpResponseMsg;

                // Both casts must succeed; otherwise a non-empty page is accepted without parsing
                // and responseMsg is left as it was.
                if (sanyoRequestMsg != null && sanyoResponseMsg != null)
                {
                    switch (sanyoRequestMsg.Action)
                    {
                        case SanyoMsgAction.GetCookie:
                            // Only a header naming the NOBSESS cookie yields pairs; without it the
                            // list stays empty and GetCookie leaves the caller's cookie untouched.
                            if (page.Contains("NOBSESS"))
                            {
                                // Here page is the raw header, e.g. NOBSESS=abc123; path=/ :
                                // startIdx lands just after the first '=', endIdx at the ';',
                                // giving abc123; with no ';' or space after the value, the rest of
                                // the string is taken.
                                int startIdx = page.IndexOf("=") + 1;
                                int endIdx = page.IndexOfAny(new char[] { ';', ' ' }, startIdx);
                                string value = (endIdx == -1) ? page.Substring(startIdx) : page.Substring(startIdx, endIdx - startIdx);
                                sanyoResponseMsg.ParamValuePairList.Add(
                                    SanyoMsgParamValuePairBuilder.Build(SanyoMsgParam.CookieName, "NOBSESS"));
                                sanyoResponseMsg.ParamValuePairList.Add(
                                    SanyoMsgParamValuePairBuilder.Build(SanyoMsgParam.CookieValue, value));
                            }
                            break;
                        case SanyoMsgAction.List:
                            {
                                // Splits on every line-ending style and drops blank lines, so each
                                // remaining line can be scanned as one form field.
                                string[] lines = page.Split(new string[] { "\r\n", "\n\r", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                                Dictionary<string, string> pairs = new Dictionary<string, string>();
                                foreach (var line in lines.Where((s) => s.Contains("mac")))
                                {
                                    // Each offset skips the marker plus its opening quote: name="
                                    // is 6 characters and value=" is 7. For a line holding
                                    // name="mac1" value="0A", the key is mac1 and the value 0A,
                                    // each ending at the next double quote.
                                    int startIdx = line.IndexOf("name=") + 6;
                                    int endIdx = line.IndexOf('"', startIdx);
                                    string key = line.Substring(startIdx, endIdx - startIdx);
                                    startIdx = line.IndexOf("value=") + 7;
                                    endIdx = line.IndexOf('"', startIdx);
                                    string value = line.Substring(startIdx, endIdx - startIdx);

                                    // A later line with the same key overwrites the earlier value.
                                    pairs[key] = value;
                                }

                                if (pairs.Count > 0)
                                {
                                    var builder = new StringBuilder();
                                    // All six keys, mac1 through mac6, must be present; a missing
                                    // one makes the indexer throw KeyNotFoundException, which the
                                    // catch below hands to ProcessException.
                                    builder.Append(pairs["mac1"]).Append(":").Append(pairs["mac2"]).Append(":").Append(pairs["mac3"]).Append(":").Append(pairs["mac4"]).Append(":").Append(pairs["mac5"]).Append(":").Append(pairs["mac6"]);
                                    // Unless the joined string is 17 characters long, as six
                                    // two-character fields make it, no MacAddress pair is added
                                    // and GetMacAddress leaves the GUID unchanged.
                                    if (MAC_LENGTH == builder.Length)
                                    {
                                        sanyoResponseMsg.ParamValuePairList.Add(
                                            SanyoMsgParamValuePairBuilder.Build(SanyoMsgParam.MacAddress, builder.ToString())
                                            );
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Parsing exceptions, such as out-of-range substring offsets, are recorded on
                // responseMsg instead of reaching the caller.
                ProcessException(e, responseMsg);
            }
        }
        #endregion

        public IEnumerator<ITask> GetCookie(ResponseMsg responseMsg, ConnectParams connectParams, Cookie cookie)
        {
            var internalResponseMsg = new SanyoHttpResponseMsg();
            // The fresh internal response collects the parsed cookie pairs; the checks below read
            // them once the yielded task resumes this iterator.
            yield return new SafeIterativeTask(() => GetCookieFromRequestMsg(responseMsg, internalResponseMsg, (out RequestMsg msg) => {
                msg = new SanyoHttpRequestMsg(connectParams, SanyoMsgAction.GetCookie);
            }));
            if (responseMsg.IsOk())
            {

                // The caller's Cookie is overwritten only when both name and value were parsed;
                // otherwise it keeps its old contents even though responseMsg may report OK.
                if (internalResponseMsg.ParamValuePairList.Any((valuepair) => valuepair.Param == SanyoMsgParam.CookieValue))
                {
                    if (internalResponseMsg.ParamValuePairList.Any((valuepair) => valuepair.Param == SanyoMsgParam.CookieName))
                    {
                        cookie.Name = internalResponseMsg.ParamValuePairList.Find(SanyoMsgParam.CookieName).Value;
                        cookie.Value = internalResponseMsg.ParamValuePairList.Find(SanyoMsgParam.CookieValue).Value;
                        // A path of / with the unit's IPv4 as domain makes the cookie apply to
                        // every request path on that host.
                        cookie.Path = "/";
                        cookie.Domain = connectParams.IPv4;
                    }
                }
            }
        }

        public IEnumerator<ITask> GetMacAddress(ResponseMsg responseMsg, ConnectParams connectParams, Cookie cookie, uint driverGuidDisambiguator, GuidWrapper wrapper)
        {
            var internalResponseMsg = new SanyoHttpResponseMsg();
            // The List request carries the caller's cookie, so its session is sent along with the
            // status-page fetch.
            yield return new SafeIterativeTask(() => SendRequestMsg(responseMsg, internalResponseMsg, (out RequestMsg msg) => {
                msg = new SanyoHttpRequestMsg(connectParams, SanyoMsgAction.List, cookie);
            }));
            if (responseMsg.IsOk())
            {
                // After receiving the MAC, set the GUID accordingly
                var valuepair = internalResponseMsg.ParamValuePairList.Find(SanyoMsgParam.MacAddress);
                // An OK response without a MacAddress pair leaves wrapper.Guid as it was and
                // records no error.
                if (valuepair != null)
                {
                    // Combines the driver's disambiguator with the colon-separated MAC string
                    // taken from the status page.
                    wrapper.Guid = CommonGuidHelpers.GenerateGuidFromMacAddr(
                       driverGuidDisambiguator,
                       valuepair.Value);
                }
            }
            else
            {
                // A failed MAC request is reported as UnknownError with this message.
                responseMsg.SetErrorInfo(StatusCode.UnknownError,
                        "Couldn't retrieve MAC address from the unit.");
            }
        }

    }

    /// <summary>
    /// One request per action: the action fixes both the path and the query that Uri builds from,
    /// and a cookie may be attached for page fetches.
    /// </summary>
    internal class SanyoHttpRequestMsg : RequestMsg
    {
        Cookie m_cookie;
        readonly SanyoMsgAction m_action;
        readonly string m_path;
        SanyoMsgParamValuePairList m_paramValuePairList;

        public SanyoHttpRequestMsg(ConnectParams connectParams,
            SanyoMsgAction action = SanyoMsgAction.NoAction,
            Cookie cookie = null)
        {
            m_connectParams = connectParams;
            m_paramValuePairList = new SanyoMsgParamValuePairList();
            m_action = action;
            m_cookie = cookie;

            // List reads the status page, GetCookie goes straight to the connect page, and every
            // other action, NoAction included, targets the live image.
            switch (m_action)
            {
                case SanyoMsgAction.List:
                    m_path = SanyoMsgHelpers.StatusPath;
                    break;
                case SanyoMsgAction.GetCookie: // Redirect works but if we anticipate the redirect, things work better
                    m_path = SanyoMsgHelpers.ConnectPath;
                    break;
                default:
                    m_path = SanyoMsgHelpers.LivePath;
                    break;
            }
        }

        public SanyoMsgAction Action
        {
            get
            {
                return m_action;
            }
        }

        public Cookie Cookie
        {
            set
            {
                m_cookie = value;
            }

            get
            {
                return m_cookie;
            }
        }

        public string RequestPath
        {
            get
            {
                return m_path;
            }
        }

        /// <summary>
        /// UriBuilder's extra value must be empty or begin with '?' or '#', so List sends ?status=0
        /// and every other action sends an empty string.
        /// </summary>
        public string Serialize()
        {
            string result = null;
            switch (m_action)
            {
                case SanyoMsgAction.List:
                    result = "?status=0";
                    break;
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }

        public override Uri Uri
        {
            get
            {
                var builder = new UriBuilder(Schema, m_connectParams.IPv4, Port, RequestPath, Serialize());
                return builder.Uri;
            }
        }
    }

    /// <summary>
    /// Carries the pairs ParseResultPage extracts; GetCookie and GetMacAddress each create one per
    /// call and read it after the request finishes.
    /// </summary>
    internal class SanyoHttpResponseMsg : HttpResponseMsg
    {
        SanyoMsgParamValuePairList m_msgParamValuePairList;

        public SanyoHttpResponseMsg() : base()
        {
            m_msgParamValuePairList = new SanyoMsgParamValuePairList();
        }

        public SanyoMsgParamValuePairList ParamValuePairList
        {
            get { return m_msgParamValuePairList; }
            set { m_msgParamValuePairList = value; }
        }
    }
}
