/*
 * Runs a request/response conversation over TCP with a board on port 5001, using CCR iterator
 * tasks so each send or receive finishes before the next step. StartConnection must run first: it
 * reads the board's connection message and stores the client id that BuildHeader stamps into every
 * later header, together with a sequence number taken from a shared counter. Each public query
 * builds a header, then calls SendAndReceivePayload, which reads a fixed-size reply header and
 * then exactly the number of payload bytes it announces. The payload is parsed into a wrapper and
 * handed to a callback. Missing or failed replies reach callers as null wrappers, which the public
 * methods turn into null, empty or zero results.
 */
using AtemeMessageAnalyzer;
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace WeltaTec
{
    /// <summary>
    /// Owns a single CcrTcpClient and must be disposed to release it; request methods share the
    /// client id and the sequence counter, so their iterators are expected to run one at a time.
    /// </summary>
    internal class AtemeCommunicationClient : IDisposable
    {
        #region Fields

        internal const int PortTcp = 5001;

        /// <summary>
        /// Created in the constructor and disposed only through Dispose(true); every send and
        /// receive in this class goes through it.
        /// </summary>
        private CcrTcpClient m_tcpClient;
        private IPAddress m_address;
        private bool m_disposed;
        /// <summary>
        /// Filled from the connection message in StartConnection; until then headers carry whatever
        /// value it holds, which is zero for a new instance unless the setter was used.
        /// </summary>
        private int m_clientId;
        /// <summary>
        /// Per-client message counter used only by GetAndIncrementSequenceNumber; every BuildHeader
        /// call consumes one value.
        /// </summary>
        private ushort m_messageSequeceNo;
        #endregion //Fields

        #region Properties

        public int ClientId { get { return m_clientId; } set { m_clientId = value; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns the current counter and then advances it, so numbers run 0, 1, …, 65534 and then
        /// restart at 0; 65535 is never handed out. Trace: with the counter at 65533 the call
        /// returns 65533 and stores 65534; the next call returns 65534, the increment reaches
        /// ushort.MaxValue and is reset to 0.
        /// </summary>
        public ushort GetAndIncrementSequenceNumber()
        {
            ushort retVal = m_messageSequeceNo++;
            if (m_messageSequeceNo == ushort.MaxValue)
            {
                m_messageSequeceNo = 0;
            }
            return retVal;
        }

        #endregion //Methods

        public AtemeCommunicationClient(DispatcherQueue queue, IPAddress address)
        {
            m_address = address;
            m_tcpClient = new CcrTcpClient(queue);
        }

        /// <summary>
        /// The finalizer passes false, so the TCP client is not touched during finalization; only
        /// the flag is set.
        /// </summary>
        ~AtemeCommunicationClient()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The m_disposed flag makes repeated calls harmless; the TCP client is disposed only on
        /// the explicit Dispose path.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_tcpClient != null)
                    {
                        m_tcpClient.Dispose();
                    }
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Launches the TCP connection to the board and waits to receive connection data
        /// </summary>
        /// <param name="responseMessage">The response to update in case of failure</param>
        public IEnumerator<ITask> StartConnection(ResponseMsg responseMessage)
        {
            // Captured by the callback below and read only after the yield, once the start
            // operation has completed.
            SocketAsyncEventArgs startArgs = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    //Initializing connection
                    return m_tcpClient.Start(m_address, PortTcp,
                        delegate (object sender, SocketAsyncEventArgs args)
                        {
                            startArgs = args;
                        });
                });

            // Each failure records an error on responseMessage and ends the iterator early, so
            // ClientId is left unchanged on any failure.
            if (!startArgs.IsSuccess())
            {
                responseMessage.SetErrorInfo(StatusCode.UnknownError, "Could not connect to the unit");
                yield break;
            }

            //The TCP connection is made; however the driver still have to wait for the data connection reception.
            SocketAsyncEventArgs receiveArgs = null;
            // Reads exactly WrapperConnectionMessage.StructureSize bytes, the size of the
            // connection message the board sends once the socket is open.
            yield return new SafeIterativeTask(
                delegate ()
                {
                    //Receiving connection data
                    return m_tcpClient.Receive(AtemeMessageAnalyzer.WrapperConnectionMessage.StructureSize,
                        delegate (object sender, SocketAsyncEventArgs args)
                        {
                            receiveArgs = args;
                        });
                });
            if (!receiveArgs.IsSuccess())
            {
                responseMessage.SetErrorInfo(StatusCode.UnknownError, "Could not receive connection data");
                yield break;
            }

            //Parsing connection settings
            WrapperConnectionMessage message = new WrapperConnectionMessage(receiveArgs.Buffer);
            // Only protocol version 1 is accepted; any other value is reported as an error before
            // the client id is taken.
            if (message.ProtocolVersion != 1)
            {
                responseMessage.SetErrorInfo(StatusCode.UnknownError, "Invalid protocol from connection data");
                yield break;
            }

            // From here on every header built by BuildHeader carries this id.
            ClientId = message.ClientId;

            yield break;
        }

        /// <summary>
        /// Stop TCP connection
        /// </summary>
        public IEnumerator<ITask> StopConnection()
        {
            yield return new SafeIterativeTask(
                delegate
                {
                    // The stop callback is empty, so the result of closing the socket is not
                    // inspected.
                    return m_tcpClient.Stop((sender, args) => { });
                });
        }

        public delegate void StringReceived(string received);

        /// <summary>
        /// Fetches MAC address of the board after string needed and delegate is done.
        /// </summary>
        /// <param name="reception">Callback delegate giving the received mac address</param>
        public IEnumerator<ITask> GetMac(StringReceived reception)
        {
            // Remains null if the board description exchange returned no payload; see
            // SendAndReceivePayload for when the callback never fires.
            BoardDescWrapper boardDesc = null;
            yield return new SafeIterativeTask(
                delegate
                {
                    return GetBoardDesc(
                        delegate (BoardDescWrapper received)
                        {
                            boardDesc = received;
                        });
                });

            if (boardDesc == null)
            {
                // The callback receives null when no description arrived, unlike GetBoardType and
                // GetNbInputs, which report an empty string and zero instead.
                reception(null);
                yield break;
            }

            //Fetching MAC
            Byte[] mac = boardDesc.MAC;
            // The MAC bytes are decoded as ASCII without trimming, so any NUL padding in the field
            // stays in the returned string.
            reception(Encoding.ASCII.GetString(mac));
        }


        public enum BoardType
        {
            VSIP4 = 2,
            Unknown = 3
        };

        public delegate void BoardTypeReceived(BoardType received);

        /// <summary>
        /// Fetches board type after other driver need and after delegate is done.
        /// </summary>
        /// <param name="reception">Callback delegate giving the received Board type</param>
        public IEnumerator<ITask> GetBoardType(StringReceived reception)
        {
            // Stays empty when no board description arrives, so callers cannot tell a failed
            // request from an empty type.
            string textBoardType = string.Empty;

            BoardDescWrapper boardDesc = null;
            yield return new SafeIterativeTask(
                delegate
                {
                    return GetBoardDesc(
                        delegate (BoardDescWrapper received)
                        {
                            boardDesc = received;
                        });
                });


            if (boardDesc != null)
            {
                // type is an enumaration
                textBoardType = boardDesc.Type.ToString();
            }

            // The callback is always invoked exactly once, with the Type member's ToString result
            // or the empty string.
            reception(textBoardType);
        }


        public delegate void IntReceived(int received);

        /// <summary>
        /// Fetches number of input after other driver need and after delegate is done.
        /// </summary>
        /// <param name="reception">Callback delegate giving the received number of inputs</param>
        public IEnumerator<ITask> GetNbInputs(IntReceived reception)
        {
            BoardDescWrapper boardDesc = null;
            // Defaults to zero, which is also what the callback receives if the board description
            // request fails.
            int nbInputs = 0;
            yield return new SafeIterativeTask(
                delegate
                {
                    return GetBoardDesc(
                        delegate (BoardDescWrapper received)
                        {
                            boardDesc = received;
                        });
                });


            if (boardDesc != null)
            {
                nbInputs = boardDesc.NbVideoIn;
            }

            reception(nbInputs);
        }

        /// <summary>
        /// Fetches presentation name of a video index (input) after other driver need and after delegate is done.
        /// </summary>
        /// <param name="reception">Callback delegate giving the received presentation name</param>
        public IEnumerator<ITask> GetPresentationName(int videoIndex, StringReceived reception)
        {
            // Each call sends its own GetStreamingConfiguration request for the given video index
            // and consumes one sequence number.
            StreamingConfigWrapper config = null;
            yield return new SafeIterativeTask(
                delegate
                {
                    return GetStreamingConfig(videoIndex,
                        delegate (StreamingConfigWrapper received)
                        {
                            config = received;
                        });
                });

            string peresentationName = string.Empty;
            if (config != null)
            {
                Byte[] name = config.PresentationName;
                // The fixed-size name field is NUL-padded, and Trim removes NULs at both ends; for
                // example the bytes "Cam1\0\0\0\0" become "Cam1".
                peresentationName = Encoding.ASCII.GetString(name).Trim(new char[] { '\0' });
            }
            reception(peresentationName);
        }

        /// <summary>
        /// Saves all configurations
        /// </summary>
        public IEnumerator<ITask> SaveConfigs()
        {
            // The size is 0 because no payload follows the header; any reply payload is received
            // and discarded.
            WrapperHeaderMessage header = BuildHeader(WrapperHeaderMessage.MessageType.SaveConfiguration, 0);
            yield return new SafeIterativeTask(
                delegate
                {
                    return SendAndReceivePayload(header.GetData(),
                        delegate (Byte[] received)
                        { 
                        });
                });
        }

        /// <summary>
        /// Saves multicast adress
        /// </summary>
        public IEnumerator<ITask> SetMuliticastAddress(string address, int port, int videoIndex)
        {
            // The current streaming configuration is fetched first so that only the address, port
            // and related flags change and every other field is written back as read.
            StreamingConfigWrapper config = null;
            yield return new SafeIterativeTask(
                delegate
                {
                    return GetStreamingConfig(videoIndex,
                        delegate (StreamingConfigWrapper received)
                        {
                            config = received;
                        });
                });

            if (config != null)
            {
                string currentMulticastAddress = Encoding.ASCII.GetString(config.MulticastAddress).Replace("\0", string.Empty);
                // Despite its name, this variable holds the current multicast port and is compared
                // with the port argument.
                int currentVideoIndex = config.MulticastPort;
                // If both address and port already match, nothing is sent or saved and the method
                // ends without touching the board.
                if (currentMulticastAddress != address || currentVideoIndex != port)
                {
                    // After this call the configuration on the board has multicast turned off;
                    // MuliticastStatusChange is the shown way to turn it back on.
                    config.IsMulticast = false; // Need to disable tranmission in order to change multicast IP and port
                    config.EnableTcp = true;  // When updating address , Since tcp false , Need to set it to true
                    address = address + "\0"; // Need to have an exact multiple of 4 bytes, since trimmed \0 is essential, it is subtituted with a \0
                    config.MulticastAddress = Encoding.ASCII.GetBytes(address);
                    config.MulticastPort = port;
                    // A TTL of zero or less is replaced with 128 before sending; a positive TTL is
                    // kept.
                    if (config.Ttl <= 0)
                    {
                        config.Ttl = 128;
                    }
                    // The header announces StreamingConfigWrapper.StructureSize bytes, the length
                    // of config.GetData() that follows it.
                    WrapperHeaderMessage header = BuildHeader(
                        WrapperHeaderMessage.MessageType.SetStreamingConfiguration,
                        StreamingConfigWrapper.StructureSize);

                    byte[] bytes = null;                    
                    yield return new SafeIterativeTask(
                        delegate
                        {
                            return SendAndReceivePayload(header.GetData(), config.GetData(),
                                delegate (Byte[] received)
                                {
                                    bytes = received;
                                });
                        });

                    // The configuration is saved only when the set request returned a reply
                    // payload; otherwise the change is sent but SaveConfigs is not called.
                    if (bytes != null)
                    {
                        yield return new SafeIterativeTask(
                            delegate
                            {
                                return SaveConfigs();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Enable/disable multicast
        /// </summary>
        public IEnumerator<ITask> MuliticastStatusChange(int videoIndex, bool enable)
        {
            // Reads the full configuration first, because the set request replaces the whole
            // streaming configuration, not only the multicast flag.
            StreamingConfigWrapper config = null;
            yield return new SafeIterativeTask(
                delegate
                {
                    return GetStreamingConfig(videoIndex,
                        delegate (StreamingConfigWrapper received)
                        {
                            config = received;
                        });
                });

            if (config != null)
            {
                // Only the multicast flag changes here; unlike SetMuliticastAddress, no
                // SaveConfigs call follows, and the reply is ignored.
                config.IsMulticast = enable;
                WrapperHeaderMessage header = BuildHeader(
                    WrapperHeaderMessage.MessageType.SetStreamingConfiguration,
                    StreamingConfigWrapper.StructureSize);

                yield return new SafeIterativeTask(
                    delegate
                    {
                        return SendAndReceivePayload(header.GetData(), config.GetData(),
                            delegate (Byte[] received)
                            {
                            });
                    });
            }
        }

        #region Private functions

        /// <summary>
        /// Build a header that is ready to send
        /// </summary>
        /// <param name="messageType">the type of header defining the message</param>
        /// <param name="size">the size of the message to follow</param>
        /// <returns></returns>
        private WrapperHeaderMessage BuildHeader(WrapperHeaderMessage.MessageType messageType, int size)
        {
            // Every header built here advances the shared sequence counter, and the ushort is
            // widened to int for the header field.
            return WrapperHeaderMessage.BuildHeader(messageType, ClientId, (int)GetAndIncrementSequenceNumber(), size);
        }

        /// <summary>
        /// Builds a header from the bytes received
        /// </summary>
        /// <param name="bytes">The bytes received from a TCP reception</param>
        /// <returns></returns>
        private WrapperHeaderMessage GetHeader(byte[] bytes)
        {
            // A null reception yields a null header, which SendAndReceivePayload treats as having
            // no payload to read.
            WrapperHeaderMessage received = null;
            if (bytes != null)
            {
                received = new WrapperHeaderMessage(bytes);
            }
            return received;
        }

        private delegate void BoardDescReceived(BoardDescWrapper received);
        private IEnumerator<ITask> GetBoardDesc(BoardDescReceived boardDescReceived)
        {
            // The board description request has no body, so the header size is 0.
            WrapperHeaderMessage header = BuildHeader(WrapperHeaderMessage.MessageType.GetBoardDescription, 0);
            Byte[] bytes = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    return SendAndReceivePayload(header.GetData(),
                        delegate (Byte[] received)
                        {
                            bytes = received;
                        });
                });

            BoardDescWrapper boardDesc = null;
            if (bytes != null)
            {
                // Reply bytes are parsed only when a payload arrived; otherwise the callback below
                // receives null.
                boardDesc = new BoardDescWrapper(bytes);
            }

            boardDescReceived(boardDesc);
        }

        private delegate void StreamingConfigReceived(StreamingConfigWrapper received);
        private IEnumerator<ITask> GetStreamingConfig(int videoIndex, StreamingConfigReceived streamingConfigReceived)
        {
            // The video index is sent as the request body, so the header size is
            // VideoIndexWrapper.StructureSize.
            VideoIndexWrapper wrapper = new VideoIndexWrapper(videoIndex);
            WrapperHeaderMessage header = BuildHeader(
                WrapperHeaderMessage.MessageType.GetStreamingConfiguration,
                VideoIndexWrapper.StructureSize);
            Byte[] bytes = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    return SendAndReceivePayload(header.GetData(), wrapper.GetData(),
                        delegate (Byte[] received)
                        {
                            bytes = received;
                        });
                });

            StreamingConfigWrapper config = null;
            if (bytes != null)
            {
                config = new StreamingConfigWrapper(bytes);
            }

            streamingConfigReceived(config);
        }

        /// <summary>
        /// Sends an launches a receive of a size defined from the first header received
        /// </summary>
        /// <param name="payloadToSend">the payload to send</param>
        /// <param name="receptionCallback">a callback delegate given the received payload</param>
        private IEnumerator<ITask> SendAndReceivePayload(byte[] payloadToSend, CcrTcpClient.ReceptionDelegate receptionCallback)
        {
            // Set from the fixed-size reply header; its MessageLenght decides how many more bytes
            // to read.
            WrapperHeaderMessage headerReceived = null;
            yield return new SafeIterativeTask(
                delegate ()
                {
                    // Sends the bytes and then reads exactly WrapperHeaderMessage.StructureSize
                    // bytes, the board's reply header.
                    return m_tcpClient.SendAndReceive(payloadToSend, WrapperHeaderMessage.StructureSize,
                        delegate (byte[] received)
                        {
                            headerReceived = GetHeader(received);
                        });
                });

            // When the reply header is missing or announces zero length, no second receive happens
            // and receptionCallback is never invoked, so callers must start with null and check
            // for it.
            if (headerReceived != null && headerReceived.MessageLenght > 0)
            {
                yield return new SafeIterativeTask(
                    delegate ()
                    {
                        return m_tcpClient.Receive(headerReceived.MessageLenght,
                            delegate (object sender, SocketAsyncEventArgs args)
                            {
                                // When the receive arguments are null, the callback receives null
                                // instead of a buffer.
                                receptionCallback(args?.Buffer);
                            });
                    });
            }
        }

        /// <summary>
        /// Sends an launches a receive of a size defined from the first header received
        /// </summary>
        /// <param name="header">the header to send</param>
        /// <param name="payloadToSend">the payload to send</param>
        /// <param name="receptionCallback">a callback delegate given the received payload</param>
        private IEnumerator<ITask> SendAndReceivePayload(byte[] header, byte[] payloadToSend, CcrTcpClient.ReceptionDelegate receptionCallback)
        {
            // Stays null when the inner exchange never invokes its callback, so receptionCallback
            // below is always called, with either the payload or null.
            Byte[] bytes = null;

            //Sending header
            yield return new SafeIterativeTask(
                delegate ()
                {
                    // The header is sent on its own first because its size field announces the
                    // payload that follows; the result of this send is not checked.
                    return m_tcpClient.Send(header,
                        delegate (object sender, SocketAsyncEventArgs args)
                        {
                        });
                });

            //Sending and receiving payload
            yield return new SafeIterativeTask(
                delegate ()
                {
                    // The payload goes through the two-argument overload, which sends it and then
                    // reads the reply header and the reply payload.
                    return SendAndReceivePayload(payloadToSend,
                        delegate (Byte[] received)
                        {
                            bytes = received;
                        });
                });

            receptionCallback(bytes);
        }


        #endregion //Private functions


    }
}
