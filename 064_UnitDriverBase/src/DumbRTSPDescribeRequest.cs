/*
 * Fetches an RTSP DESCRIBE response over a raw TCP connection as a chain of CCR iterators.
 * GetResponse connects, sends one request, reads the header up to the blank line, then reads the
 * body whose size Content-Length gives, and hands header plus body to the caller's delegate. Every
 * step records failure in the shared ResponseMsg, and the next step runs only while it is still
 * OK. A one-shot timer marks the message as not connected and closes the socket when the exchange
 * takes longer than five seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverCommon;
using UnitDriverBase.CCR;

namespace UnitDriverBase
{
    public class DumbRTSPDescribeRequest
    {
        /// <summary>
        /// Milliseconds before the timer closes the connection.
        /// </summary>
        private const int RTSPRequestTimeoutDelay = 5000;
        private const string DescribeRequestFormat = "DESCRIBE {0} RTSP/1.0\r\nCSeq: 1\r\nAccept: application/sdp\r\nUser-Agent: OmnicastRTSPClient/1.0\r\n\r\n";
        private const string EndOfHeader = "\r\n\r\n";

        public delegate void GetResponseReturnDelegate(string response);

        private Uri m_rtspUri;

        public DumbRTSPDescribeRequest(Uri rtspUri)
        {
            this.m_rtspUri = rtspUri;
        }

        public IEnumerator<ITask> GetResponse(ResponseMsg responseMsg, GetResponseReturnDelegate getResponseReturn)
        {
            // Period -1 makes the timer fire once. The using block disposes it when the iterator
            // ends, which stops a timeout that has not fired yet.
            using (var tcpClient = new TcpClient())
            using (var rtspRequestTimeouter = new Timer(OnRTSPDescribeTimeout, new Tuple<TcpClient, ResponseMsg>(tcpClient, responseMsg), RTSPRequestTimeoutDelay, -1))
            {
                //Connect to the rtsp server
                yield return Arbiter.Choice(ApmToCcrAdapters.Connect(tcpClient, m_rtspUri.Host, m_rtspUri.Port), ev => { }, e => ProcessException(e, responseMsg));
                if(! responseMsg.IsOk())
                    yield break;

                var requestString = string.Format(DescribeRequestFormat, m_rtspUri);
                var request = new System.Text.ASCIIEncoding().GetBytes(requestString);

                //Send request
                yield return Arbiter.Choice(ApmToCcrAdapters.Write(tcpClient.GetStream(), request, 0, request.Length), ev => { }, e => ProcessException(e, responseMsg));
                if (! responseMsg.IsOk())
                    yield break;

                string responseHeader = string.Empty;
                string responseAdditionalData = string.Empty;
                int responseContentLength = 0;

                //Read response header
                yield return new SafeIterativeTask(() => GetResponseHeader(tcpClient.GetStream(), responseMsg, (header, contentLength, additionalData) =>
                                                    {
                                                        responseHeader = header;
                                                        responseAdditionalData = additionalData;
                                                        responseContentLength = contentLength;
                                                    }));

                if(! responseMsg.IsOk())
                    yield break;

                string response = string.Empty;

                //Read response content
                yield return new SafeIterativeTask(() => GetResponseContent(tcpClient.GetStream(), responseContentLength, responseAdditionalData, responseMsg, responseData => response = responseData));

                if (! responseMsg.IsOk())
                    yield break;

                // The delegate receives header and body together, with the header still ending in
                // the blank line.
                response = responseHeader + response;
                if (getResponseReturn != null)
                    getResponseReturn(response);
            }
        }

        private void OnRTSPDescribeTimeout(object state)
        {
            try
            {
                var stateData = state as Tuple<TcpClient, ResponseMsg>;
                if (stateData != null)
                {
                    // Only an OK status is overwritten, so an error already recorded by a failed
                    // step keeps its own message.
                    if (stateData.Item2 != null && stateData.Item2.ResponseParams.StatusCode == StatusCode.OK) //Did not respond yet
                    {
                        stateData.Item2.SetErrorInfo(StatusCode.StatusNotConnected, "The RTSP Describre request timeouted.");
                    }

                    if (stateData.Item1 != null)
                    {
                        // Closing the client makes the operation still pending on its stream fail,
                        // which ends the iterator. ProcessException then keeps the timeout status
                        // because the message is no longer OK.
                        stateData.Item1.Close();
                    }
                }
            }
            catch (Exception)
            {
                //We tried, but there's really not much to do at this level.
            }
        }

        private delegate bool ValidateEndOfDataDelegate(string data);

        private IEnumerator<ITask> GetResponseHeader(Stream requestStream, ResponseMsg responseMsg, GetResponseHeaderReturnDelegate getResponseHeaderReturn)
        {
            var response = string.Empty;

            yield return new SafeIterativeTask(() => GetResponseData(requestStream, responseMsg, data => data.Contains(EndOfHeader), data => response = data));
            if (! responseMsg.IsOk())
                yield break;

            // headerEnd points just past the blank line. For "RTSP/1.0 200 OK\r\nContent-Length:
            // 120\r\n\r\nv=0\r\n", the header keeps everything through the blank line, and
            // additionalData is "v=0\r\n", body text already read along with the header.
            var headerEnd = response.IndexOf(EndOfHeader) + EndOfHeader.Length;

            var responseHeader = response.Substring(0, headerEnd);
            var additionalData = response.Substring(headerEnd);

            //Get the amount of data expected 
            var contentLength = 0;
            // The match is case-sensitive and needs exactly one space after the colon; a header
            // written differently yields 0.
            var expectedContentLength = new Regex("Content-Length: ([0-9]+)");
            var contentLengthMatch = expectedContentLength.Match(responseHeader);
            if (contentLengthMatch.Success && contentLengthMatch.Groups.Count > 1)
            {
                int.TryParse(contentLengthMatch.Groups[1].Value, out contentLength);
            }

            // A zero or missing length is treated as an error reply and its status line is
            // extracted; a positive length goes on to the body read.
            if(getResponseHeaderReturn != null && contentLength != 0)
            {
                getResponseHeaderReturn(responseHeader, contentLength, additionalData);
            }
            else if(contentLength == 0)
            {
                //This means the header has error information
                ProcessRTSPError(responseHeader, responseMsg);
            }
            else
            {
                // Reached only when a length was found but no callback was given.
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "DumbRTSPDescribeRequest : Could not retrieve the response content length.");
            }
        }

        private IEnumerator<ITask> GetResponseContent(Stream requestStream, int contentLength, string AdditionalData, ResponseMsg responseMsg, GetResponseReturnDelegate getResponseReturn)
        {
            var response = AdditionalData;

            // With contentLength 120 and 5 characters already read, reading continues until at
            // least 115 more have arrived. When the extra data already covers the length, no read
            // happens.
            if (response.Length < contentLength)
            {
                yield return new SafeIterativeTask(() => GetResponseData(requestStream, responseMsg, data => (data.Length >= (contentLength - response.Length)), data => response += data));
            }

            // Characters past contentLength are kept in the response.
            if (responseMsg.IsOk())
                getResponseReturn(response);
        }

        private IEnumerator<ITask> GetResponseData(Stream requestStream, ResponseMsg responseMsg, ValidateEndOfDataDelegate validateEndOfData,
                                                 GetResponseDataReturnDelegate getResponseDataReturn)
        {
            if (validateEndOfData == null || getResponseDataReturn == null)
                yield break;

            var rtspResponse = string.Empty;
            // Each read takes at most 1024 bytes. ASCII decoding gives one character per byte, so
            // string lengths match byte counts.
            var rtspResponseBytes = new byte[1024];
            var numberOfBytesRead = 0;
            var responseValid = false;

            do
            {
                yield return Arbiter.Choice(ApmToCcrAdapters.Read(requestStream, rtspResponseBytes, 0, rtspResponseBytes.Length), bytesRead => numberOfBytesRead = bytesRead,
                    e => ProcessException(e, responseMsg));
                if (!responseMsg.IsOk())
                    yield break;          

                var encoding = new System.Text.ASCIIEncoding();
                rtspResponse += encoding.GetString(rtspResponseBytes, 0, numberOfBytesRead);

                responseValid = validateEndOfData(rtspResponse);
            } while (responseValid == false && numberOfBytesRead != 0);
            // If the connection closed before the condition held, the response is reported as
            // invalid.
            if(responseValid)
            {
                getResponseDataReturn(rtspResponse);
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "DumbRTSPDescribeRequest : Did not receive valid Describe response.");
            }
        }

        private delegate void GetResponseDataReturnDelegate(string data);

        private delegate void GetResponseHeaderReturnDelegate(string header, int contentLength, string AdditionalData);

        private void ProcessException(Exception exception, ResponseMsg responseMsg)
        {
            // Keeps the first error: a later exception, such as one caused by the timeout closing
            // the socket, does not replace it.
            if (!responseMsg.IsOk()) return;

            var statusCode = StatusCode.UnknownError;

            var socketException = exception as SocketException;

            if (socketException != null)
            {
                // These socket errors are reported as not connected; other socket errors and
                // non-socket exceptions become UnknownError, always with the exception's message.
                switch (socketException.SocketErrorCode)                    
                {
                    case SocketError.Interrupted:
                    case SocketError.NetworkUnreachable:
                    case SocketError.TimedOut:
                    case SocketError.HostUnreachable:
                        statusCode = StatusCode.StatusNotConnected;
                        break;
                    default:
                        statusCode = StatusCode.UnknownError;
                        break;
                }
            }

            responseMsg.SetErrorInfo(statusCode,exception.Message);
        }

        private void ProcessRTSPError(string responseHeader, ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.UnknownError;
            // Takes the first three-digit code followed by text, up to the end of that line:
            // "RTSP/1.0 404 Not Found\r\n" yields "404 Not Found". The status is set even when
            // nothing matches, leaving the details unchanged then.
            var receivedMessageError = new Regex("[0-9]{3} .*[^\r\n]");
            var receivedMessageErrorMatch = receivedMessageError.Match(responseHeader);
            if (receivedMessageErrorMatch.Success)
            {
                responseMsg.ResponseParams.StatusDetails = string.Format("DumbRTSPDescribeRequest: RTSP Error : {0}", receivedMessageErrorMatch.Value);
            }
        }
    }
}
