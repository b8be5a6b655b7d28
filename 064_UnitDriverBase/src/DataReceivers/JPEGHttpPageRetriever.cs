/*
 * Fetches one JPEG snapshot over HTTP and stores the reply body as raw bytes in a
 * JPEGHttpResponseMsg instead of parsing it as a text page. The public GetWebPage builds the
 * request, attaching the cookie when the message is a SimpleHttpRequestMsg, then runs the
 * protected overload as a child task. That overload waits for either the response or an error. On
 * success it copies the body into internalResponseMsg.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Microsoft.Ccr.Core;
using UnitDriverBase.CCR;

namespace UnitDriverBase.DataReceivers
{
    /// <summary>
    /// The bytes of one JPEG snapshot.
    /// </summary>
    public class JPEGHttpResponseMsg : HttpResponseMsg
    {
        /// <summary>
        /// Filled only after the whole body has been read. If reading fails, it keeps its earlier
        /// value, null on a new message.
        /// </summary>
        public byte[] JPEGData { get; set; }
    }

    /// <summary>
    /// Fetches a snapshot and keeps the reply's body as bytes, not as text.
    /// </summary>
    public class JPEGHttpPageRetriever : HttpPageRetriever
    {
        /// <summary>
        /// Left empty because the body is never turned into text. GetWebPage reads the bytes
        /// straight from the response stream.
        /// </summary>
        protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
        {
        }

        /// <summary>
        /// A snapshot request carries the session cookie its SimpleHttpRequestMsg holds (JPEGPoller
        /// is given one by cookie-login cameras such as 017's).
        /// </summary>
        public override IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            // The cookie is null for any request message that is not a SimpleHttpRequestMsg.
            var request = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, true, (requestMsg as SimpleHttpRequestMsg)?.Cookie);
            yield return new SafeIterativeTask(() => GetWebPage(requestMsg, responseMsg, internalResponseMsg, request));
        }

        protected override IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg, HttpWebRequest myRequest)
        {
            // A null request means CreateRequest gave nothing to send, so the task ends without
            // setting JPEGData or ProcessException.
            if (myRequest == null)
            {
                yield break;
            }
            // Only one of the two handlers runs: the first for a response, the second when the
            // request itself fails.
            yield return Arbiter.Choice(
                ApmToCcrAdapters.GetResponse(myRequest),
                delegate(WebResponse response)
                {
                    try
                    {
                        using (var body = new MemoryStream())
                        {
                            using (var stream = response.GetResponseStream())
                            {
                                stream.CopyTo(body);
                            }
                            ((JPEGHttpResponseMsg)internalResponseMsg).JPEGData = body.ToArray();
                        }
                    }
                    catch (Exception e)
                    {
                        ProcessException(e, responseMsg);
                    }
                    finally
                    {
                        // Closes the response whether or not the copy succeeded, which releases
                        // the connection.
                        response.Close();
                    }
                },
                delegate(Exception e)
                {
                    ProcessException(e, responseMsg);
                });
        }
    }
}
