/*
 * Sends parameter requests to a unit as RTSP SET_PARAMETER messages over a new TCP connection for
 * each call, and reads back what the unit sends. Each public entry point builds request text from
 * a message of type T. The core send routine then connects, writes the framed request and loops on
 * 1 KB reads, appending ASCII text that ProcessChannelData parses. Text starting with "RTSP" is
 * checked as a status reply, and text starting with "SET_PARAMETER" is a request from the unit
 * that is acknowledged and whose body may be deserialized into T. Every step records failures on
 * the caller's ResponseMsg, and the instance keeps one CSeq counter across calls.
 */
using Lantedor.Memory;
using HoneywellUnitDriver.HoneywellProtocol;
using HoneywellUnitDriver.HoneywellProtocol.Messages;
using Microsoft.Ccr.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnitDriverBase;
using UnitDriverBase.CCR;
using CCR = UnitDriverBase.CCR;
using UnitDriverCommon;

namespace HoneywellUnitDriver.HoneywellProtocol
{
    /// <summary>
    /// Receives the message parsed from the unit, or null when a request string was empty or no
    /// matching message was found.
    /// </summary>
    public delegate void ReturnMsgDelegate<T>(T message) where T : HoneywellMessage;

    /// <summary>
    /// Hands back the text still unconsumed after one parse step, together with the message found
    /// in that step or null, so the read loop can carry the remainder into the next read.
    /// </summary>
    public delegate void ProcessDataReturnDelegate<T>(string currentReadData, T message) where T : HoneywellMessage;

    public class HoneywellMessageChannel
    {
        /// <summary>
        /// Classification of buffered text by its first token, chosen in GuessMessageKind.
        /// </summary>
        private enum MessageKinds
        {
            /// <summary>
            /// Text that starts with neither known token; it is left in the buffer until more data
            /// arrives.
            /// </summary>
            None,
            /// <summary>
            /// A status reply to one of our requests, beginning with "RTSP".
            /// </summary>
            Response,
            /// <summary>
            /// A SET_PARAMETER request sent by the unit over the same connection.
            /// </summary>
            RequestFromUnit,
        }

        #region Public Interface

        /// <summary>
        /// The CSeq counter starts at 0, so the first request written by this instance carries
        /// "CSeq: 0".
        /// </summary>
        public HoneywellMessageChannel(ConnectParams connectParams, IBufferPool bufferPool)
        {
            m_connectParams = connectParams;
            m_bufferPool = bufferPool;
            m_cseq = 0;
        }

        /// <summary>
        /// Pull mode: the connection stays open and every parse step is reported to returnDelegate,
        /// until the unit sends no more data or an error is recorded.
        /// </summary>
        public IEnumerator<ITask> PullEvents<T>(ResponseMsg responseMsg, ReturnMsgDelegate<T> returnDelegate) where T : HoneywellMessage, new()
        {
            yield return new SafeIterativeTask(() =>
            {
                return SendMessage<T>(responseMsg, true, returnDelegate);
            });
        }

        /// <summary>
        /// Single-reply mode: reading stops at the first deserialized T, and returnDelegate is
        /// invoked once at the end, possibly with null.
        /// </summary>
        public IEnumerator<ITask> SendMessage<T>(ResponseMsg responseMsg, ReturnMsgDelegate<T> returnDelegate) where T : HoneywellMessage, new()
        {
            yield return new SafeIterativeTask(() =>
            {
                return SendMessage<T>(responseMsg, false, returnDelegate);
            });
        }

        /// <summary>
        /// A default-constructed T supplies the request text. If it is empty, no connection is made
        /// and the delegate gets null at once.
        /// </summary>
        private IEnumerator<ITask> SendMessage<T>(ResponseMsg responseMsg, bool pullEvents, ReturnMsgDelegate<T> returnDelegate) where T : HoneywellMessage, new()
        {
            var commandMsg = new T();

            var requestString = commandMsg.GetRequestString();

            if (requestString != String.Empty)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return SendMessage<T>(responseMsg, requestString, pullEvents, returnDelegate);
                });
            }
            else if (returnDelegate != null)
            {
                returnDelegate(null);
            }
        }

        /// <summary>
        /// Same as the single-reply path above, but the request text comes from serializing the
        /// caller's instance, so it can carry parameter values.
        /// </summary>
        public IEnumerator<ITask> SendMessage<T>(ResponseMsg responseMsg, T requestMsg, ReturnMsgDelegate<T> returnDelegate) where T : HoneywellMessage, new()
        {
            var requestString = requestMsg.Serialize();

            if (requestString != String.Empty)
            {
                yield return new SafeIterativeTask(() =>
                {
                    return SendMessage<T>(responseMsg, requestString, false, returnDelegate);
                });
            }
            else if (returnDelegate != null)
            {
                returnDelegate(null);
            }
        }

        /// <summary>
        /// Core exchange. Each yielded step must finish before responseMsg is checked, because the
        /// steps report failure only through responseMsg. If responseMsg is already in error on
        /// entry, the run stops after connecting and is reported as a connecting error.
        /// </summary>
        private IEnumerator<ITask> SendMessage<T>(ResponseMsg responseMsg, String requestString, bool pullEvents, ReturnMsgDelegate<T> returnDelegate) where T : HoneywellMessage, new()
        {
            var response = default(T);

            if (requestString != String.Empty)
            {
                // The connection lives only for this call and is disposed when the loop ends or
                // any step fails.
                using (var tcpClient = new TcpClient())
                {
                    yield return new SafeIterativeTask(() =>
                    {
                        return Connect(responseMsg, tcpClient);
                    });

                    if (!responseMsg.IsOk())
                    {
                        ProcessMessageError(responseMsg, "Connecting", requestString);
                        yield break;
                    }

                    yield return new SafeIterativeTask(() =>
                    {
                        return WriteRequest(responseMsg, requestString, tcpClient);
                    });

                    if (!responseMsg.IsOk())
                    {
                        ProcessMessageError(responseMsg, "Writing request", requestString);
                        yield break;
                    }

                    const int ReadBufferSize = 1024;

                    // The pooled buffer must be released on every exit path, which is why each
                    // early yield break below releases it first.
                    var readBuffer = m_bufferPool.GetBuffer(ReadBufferSize, "HoneywellMessageChannel");

                    // Replies can span several reads or hold several messages, so text builds up
                    // here and only the unconsumed remainder is kept between reads.
                    var currentReadData = string.Empty;

                    while (true)
                    {
                        // Reset so a failed or empty read leaves a size of zero rather than the
                        // previous read's count.
                        readBuffer.DataSize = 0;

                        yield return new SafeIterativeTask(() =>
                        {
                            return ReadMessage(responseMsg, readBuffer, tcpClient);
                        });

                        if (!responseMsg.IsOk())
                        {
                            readBuffer.Release();
                            ProcessMessageError(responseMsg, "Reading", requestString);
                            yield break;
                        }

                        // A read of zero bytes is taken as the unit having stopped sending, which
                        // ends the loop normally.
                        if (readBuffer.DataSize <= 0)
                        {
                            break;
                        }

                        // ASCII decoding maps each byte to one character, so character offsets
                        // used in parsing match byte counts.
                        currentReadData += Encoding.ASCII.GetString(readBuffer.Data, 0, readBuffer.DataSize);

                        yield return new SafeIterativeTask(() =>
                        {
                            // The callback can run several times in one step, once per message
                            // found. Each call replaces the buffer with the remainder and
                            // overwrites response, so a later reply step can reset a found message
                            // to null.
                            return ProcessChannelData<T>(responseMsg, tcpClient, currentReadData, pullEvents, (currentReadDataReturn, responseReturn) =>
                            {
                                currentReadData = currentReadDataReturn;
                                response = responseReturn;

                                // In pull mode every callback is forwarded, including the null
                                // results produced for status replies and header-only requests.
                                if (pullEvents)
                                {
                                    if (returnDelegate != null)
                                    {
                                        returnDelegate(response);
                                    }
                                }
                            });
                        });

                        if (!responseMsg.IsOk())
                        {
                            readBuffer.Release();
                            ProcessMessageError(responseMsg, "Processing", requestString);
                            yield break;
                        }

                        if (readBuffer.DataSize == 0)
                        {
                            break;
                        }

                        // Single-reply mode stops as soon as a T has been deserialized, leaving
                        // any further buffered text unparsed.
                        if (!pullEvents && response != null)
                        {
                            break;
                        }
                    }

                    readBuffer.Release();
                }
            }

            // Runs on both the normal and the empty-request path, but not after an error's yield
            // break, so the delegate is skipped when a step fails.
            if (!pullEvents)
            {
                if (returnDelegate != null)
                {
                    returnDelegate(response);
                }
            }
        }

        private IEnumerator<ITask> Connect(ResponseMsg responseMsg, TcpClient tcpClient)
        {
            // Success needs no action. A failure is written to responseMsg, which the caller
            // checks after this step completes.
            yield return Arbiter.Choice(
                CCR.ApmToCcrAdapters.Connect(tcpClient, m_connectParams.IPv4, (int)m_connectParams.ControlPort),
                (ev) => { },
                (e) =>
                {
                    ProcessTcpClientException(e, responseMsg);
                }
            );
        }

        private IEnumerator<ITask> WriteRequest(ResponseMsg responseMsg, string requestString, TcpClient tcpClient)
        {
            // Content-Length counts the request text plus the trailing NUL byte. For "abc" it is
            // 4, and the body sent is "abc\0", followed by an extra blank line.
            const string requestTemplate = "SET_PARAMETER rtsp://{0} RTSP/1.0\r\nCSeq: {1}\r\nUser-Agent: Contoso's Honeywell RTSP Client\r\nContent-Type: application/octet-stream\r\nContent-Length: {2}\r\n\r\n{3}\0\r\n\r\n";

            // Post-increment: the request uses the current counter and the next request gets one
            // more, unless a request from the unit resyncs it first.
            var fullRequestString = String.Format(requestTemplate, m_connectParams.IPv4, m_cseq++, requestString.Length + 1, requestString);

            yield return new SafeIterativeTask(() =>
            {
                return WriteMessage(responseMsg, fullRequestString, tcpClient);
            });
        }

        private IEnumerator<ITask> WriteMessage(ResponseMsg responseMsg, string requestString, TcpClient tcpClient)
        {
            var requestBytes = Encoding.ASCII.GetBytes(requestString);

            // The whole request is written in one call, and failures are recorded on responseMsg.
            yield return Arbiter.Choice(
                CCR.ApmToCcrAdapters.Write(tcpClient.GetStream(), requestBytes, 0, requestBytes.Length),
                (ev) => { },
                (e) =>
                {
                    ProcessTcpClientException(e, responseMsg);
                }
            );
        }

        private IEnumerator<ITask> ReadMessage(ResponseMsg responseMsg, IBuffer readBuffer, TcpClient tcpClient)
        {
            // Reads at most the buffer's allocated size. DataSize holds the byte count the read
            // reports, and the caller treats zero as the end of input.
            yield return Arbiter.Choice(
                CCR.ApmToCcrAdapters.Read(tcpClient.GetStream(), readBuffer.Data, readBuffer.DataOffset, readBuffer.AllocatedSize),
                (bytesRead) =>
                {
                    readBuffer.DataSize = bytesRead;
                },
                (e) =>
                {
                    ProcessTcpClientException(e, responseMsg);
                }
            );
        }

        private IEnumerator<ITask> ProcessChannelData<T>(ResponseMsg responseMsg, TcpClient tcpClient, string currentReadData, bool pullEvents, ProcessDataReturnDelegate<T> processDataReturn) where T : HoneywellMessage, new()
        {
            // Blank lines left between messages are dropped, so the next message's first token can
            // be tested with a prefix check.
            currentReadData = currentReadData.TrimStart(new char[]{'\r', '\n'});
            
            if (currentReadData != String.Empty)
            {
                // Text of kind None causes no callback, so the caller keeps it and appends the
                // next read to it.
                var messageKind = GuessMessageKind(currentReadData);

                if (messageKind == MessageKinds.Response)
                {
                    yield return new SafeIterativeTask(() =>
                    {
                        return ProcessResponseData<T>(responseMsg, tcpClient, currentReadData, pullEvents, processDataReturn);
                    });
                }
                else if (messageKind == MessageKinds.RequestFromUnit)
                {
                    yield return new SafeIterativeTask(() =>
                    {
                        return ProcessRequestData<T>(responseMsg, tcpClient, currentReadData, pullEvents, processDataReturn);
                    });
                }
            }
        }

        private IEnumerator<ITask> ProcessResponseData<T>(ResponseMsg responseMsg, TcpClient tcpClient, string currentReadData, bool pullEvents, ProcessDataReturnDelegate<T> processDataReturn) where T : HoneywellMessage, new()
        {
            // A response counts as complete only at the first blank line, and any body after it is
            // not read. The separator is the protocol's "\r\n" (not Environment.NewLine, which
            // is "\n" under Mono on Linux).
            var responseIndex = currentReadData.IndexOf("\r\n\r\n", StringComparison.InvariantCultureIgnoreCase);

            if (responseIndex >= 0)
            {
                // Moves past the four separator characters so the cut includes the blank line.
                responseIndex += 4;

                var response = currentReadData.Substring(0, responseIndex);

                yield return new SafeIterativeTask(() =>
                {
                    return ProcessCompleteMessage(responseMsg, response, tcpClient, MessageKinds.Response);
                });

                if (responseMsg.IsOk())
                {
                    // Everything after the blank line stays as input for the next message.
                    var newData = currentReadData.Substring(responseIndex, currentReadData.Length - responseIndex);

                    // The remainder is reported before recursing so the caller's buffer is already
                    // correct if parsing stops below.
                    processDataReturn(newData, null);

                    yield return new SafeIterativeTask(() =>
                    {
                        // Parses any further complete messages already in the buffer. Recursion
                        // ends when the remainder is empty, of unknown kind or incomplete.
                        return ProcessChannelData<T>(responseMsg, tcpClient, newData, pullEvents, processDataReturn);
                    });
                }
                else
                {
                    // On a bad status the full text is kept, and the caller stops at its next
                    // error check.
                    processDataReturn(currentReadData, null);
                }
            }
        }

        private IEnumerator<ITask> ProcessRequestData<T>(ResponseMsg responseMsg, TcpClient tcpClient, string currentReadData, bool pullEvents, ProcessDataReturnDelegate<T> processDataReturn) where T : HoneywellMessage, new()
        {
            // Without a complete header nothing is consumed and no callback runs, so the caller
            // reads more data.
            var headerIndex = currentReadData.IndexOf("\r\n\r\n", StringComparison.InvariantCultureIgnoreCase);

            if (headerIndex >= 0)
            {
                headerIndex += 4;

                var header = currentReadData.Substring(0, headerIndex);

                // The match is case-sensitive and needs exactly one space after the colon. If it
                // is missing or too large to parse, the length stays 0 and the request is treated
                // as header only.
                var regex = new Regex("Content-Length: ([0-9]+)");

                var match = regex.Match(header);

                var contentLength = 0;

                if (match.Success)
                {
                    if (match.Groups.Count > 1)
                    {
                        Int32.TryParse(match.Groups[1].Value, out contentLength);
                    }
                }

                if (contentLength > 0)
                {
                    // A body that has not fully arrived is left in the buffer with no callback,
                    // and the next read completes it. Example: a 60-character header with
                    // Content-Length 10 needs at least 70 buffered characters.
                    if ((currentReadData.Length - header.Length) >= contentLength )
                    {
                        var messageResponse = currentReadData.Substring(0, headerIndex + contentLength);

                        var messageResponseId = new T().GetMessageResponseId();

                        var message = default(T);

                        // The body is deserialized only if the message text contains T's response
                        // id. Otherwise message stays null and parsing carries on.
                        if (messageResponse.IndexOf(messageResponseId, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            var responseData = messageResponse.Substring(headerIndex, contentLength);

                            message = HoneywellMessage.Deserialize<T>(responseData);
                        }

                        yield return new SafeIterativeTask(() =>
                        {
                            // The unit's request is acknowledged whether or not its body became a
                            // T.
                            return ProcessCompleteMessage(responseMsg, messageResponse, tcpClient, MessageKinds.RequestFromUnit);
                        });

                        var newData = currentReadData.Substring(headerIndex + contentLength, currentReadData.Length - (headerIndex + contentLength));

                        processDataReturn(newData, message);

                        // In single-reply mode parsing stops once a T is found, and the outer loop
                        // then breaks. In pull mode it continues over the remainder.
                        if (pullEvents || (message == null))
                        {
                            if (responseMsg.IsOk())
                            {
                                yield return new SafeIterativeTask(() =>
                                {
                                    return ProcessChannelData<T>(responseMsg, tcpClient, newData, pullEvents, processDataReturn);
                                });
                            }
                        }
                    }
                }
                else
                {
                    // A request with no body is acknowledged and skipped, and parsing continues
                    // after its header.
                    yield return new SafeIterativeTask(() =>
                    {
                        return ProcessCompleteMessage(responseMsg, header, tcpClient, MessageKinds.RequestFromUnit);
                    });

                    var newData = currentReadData.Substring(headerIndex, currentReadData.Length - headerIndex);

                    processDataReturn(newData, null);

                    if (responseMsg.IsOk())
                    {
                        yield return new SafeIterativeTask(() =>
                        {
                            return ProcessChannelData<T>(responseMsg, tcpClient, newData, pullEvents, processDataReturn);
                        });
                    }
                }
            }
        }

        private IEnumerator<ITask> ProcessCompleteMessage(ResponseMsg responseMsg, string message, TcpClient tcpClient, MessageKinds messageKind)
        {
            if (messageKind == MessageKinds.Response)
            {
                // Any reply without "200 OK" somewhere in its text is recorded as an error
                // carrying the full reply.
                if (message.IndexOf("200 OK", StringComparison.InvariantCultureIgnoreCase) < 0)
                {
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, String.Format(" Bad response: {0}", message));
                }
            }

            if (messageKind == MessageKinds.RequestFromUnit)
            {
                var regex = new Regex("CSeq: ([0-9]+)");

                var match = regex.Match(message);

                var response = String.Empty;

                // The acknowledgement echoes the unit's CSeq. If the unit's request has no CSeq, a
                // bare 200 OK is sent instead.
                if (match.Success && match.Groups.Count > 1)
                {
                    var cseq = match.Groups[1].Value;

                    response = String.Format("RTSP/1.0 200 OK \r\nCSeq: {0}\r\n\r\n", cseq);

                    int cseqValue = 0;

                    if (Int32.TryParse(cseq, out cseqValue))
                    {
                        // Resyncs the shared counter, so the next request this instance writes
                        // follows the unit's number. For example, after "CSeq: 41" it uses 42.
                        m_cseq = cseqValue + 1;
                    }
                }
                else
                {
                    response = "RTSP/1.0 200 OK\r\n\r\n";
                }

                yield return new SafeIterativeTask(() =>
                {
                    return WriteMessage(responseMsg, response, tcpClient);
                });
            }
        }

        private MessageKinds GuessMessageKind(string currentReadData)
        {
            var messageKind = MessageKinds.None;

            // The prefix test is case-sensitive and must match at the very start, which is why
            // leading CR/LF is trimmed first.
            if (currentReadData.StartsWith("SET_PARAMETER"))
            {
                messageKind = MessageKinds.RequestFromUnit;
            }
            else if (currentReadData.StartsWith("RTSP"))
            {
                messageKind = MessageKinds.Response;
            }

            return messageKind;
        }

        private void ProcessTcpClientException(Exception exception, ResponseMsg responseMsg)
        {
            // Only the first failure is kept. A later exception on an already failed responseMsg
            // does not overwrite its status.
            if (responseMsg.IsOk())
            {
                var statusCode = StatusCode.UnknownError;

                var exceptionSocket = exception as SocketException;

                if (exceptionSocket != null)
                {
                    // These socket errors are classed as communication failures. Any other socket
                    // error, and any exception that is not a socket error, is recorded as
                    // UnknownError.
                    if ((exceptionSocket.SocketErrorCode == SocketError.Interrupted) ||
                        (exceptionSocket.SocketErrorCode == SocketError.NetworkUnreachable) ||
                        (exceptionSocket.SocketErrorCode == SocketError.TimedOut) ||
                        (exceptionSocket.SocketErrorCode == SocketError.HostUnreachable)
                        )
                    {
                        statusCode = StatusCode.CommunicationFailure;
                    }
                    else
                    {
                        statusCode = StatusCode.UnknownError;
                    }
                }

                responseMsg.SetErrorInfo(statusCode, exception.Message);
            }
        }

        private void ProcessMessageError(ResponseMsg responseMsg, string action, string message)
        {
            // Puts the failing step and request text before the existing detail. For example, a
            // connect failure reads "Error while Connecting. Message: <request> Error: <socket
            // message>".
            responseMsg.ResponseParams.StatusDetails = String.Format("Error while {0}. Message: {1} Error: {2}", action, message, responseMsg.ResponseParams.StatusDetails);
        }
         
        #endregion

        private const int ReadBufferSize = (1024);

        /// <summary>
        /// Supplies the IPv4 address, used both for connecting and in the request URL, and the
        /// control port.
        /// </summary>
        private ConnectParams m_connectParams;

        /// <summary>
        /// Supplies the read buffer for each exchange, which is returned to the pool when reading
        /// ends.
        /// </summary>
        private IBufferPool m_bufferPool;

        /// <summary>
        /// Shared by all calls on this instance: incremented for each request written and
        /// overwritten by CSeq values received from the unit.
        /// </summary>
        private int m_cseq;
    }
}
