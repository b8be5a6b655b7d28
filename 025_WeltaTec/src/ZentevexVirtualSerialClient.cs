/*
 * Carries serial traffic over a TCP link wrapped in a small framing protocol. Incoming bytes
 * gather in one shared buffer and are parsed as a state machine, where the stage is whichever
 * handler is subscribed to OnDataReceived. The stages are a fixed-size connection message that
 * yields the client id, then alternating fixed-size headers and payloads of the length each header
 * gives, with each payload handed to the base class. Each stage consumes only its own bytes and
 * passes any leftovers to the next stage. Outgoing data gets a request header prepended that
 * carries the client id and a wrapping sequence number.
 */
using UnitDriverBase;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using ZentevexMessageAnalyzer;

namespace WeltaTec
{
    internal class ZentevexVirtualSerialClient : VirtualSerialClient
    {
        public delegate void StringReceived(string received);
        /// <summary>
        /// Set from the connection message and stamped into every outgoing header; it stays 0 until
        /// that message has been parsed.
        /// </summary>
        private int m_clientId = 0;
        public int ClientId
        {
            get { return m_clientId; }
            set { m_clientId = value; }
        }
        private const int HeaderVersion = 1;
        private const int ExtensionBit = 0;
        private UInt16 m_messageSequeceNo = 0;
        /// <summary>
        /// Returns the current value, then advances it; when the advanced value reaches 65535 it
        /// resets to 0, so after 65534 comes 0 and 65535 is never returned.
        /// </summary>
        public UInt16 GetAndIncrementSequenceNumber()
        {
            UInt16 messageSequenceNo = m_messageSequeceNo++;
            if(m_messageSequeceNo == UInt16.MaxValue)
                m_messageSequeceNo = 0;

            return messageSequenceNo;
        }
        /// <summary>
        /// Holds bytes across reads until a whole message is present; the byte[] handlers touch it
        /// only under m_readDataLock.
        /// </summary>
        private List<byte> m_readData = new List<byte>();
        /// <summary>
        /// Payload length for the data stage, overwritten from each header before the data stage
        /// uses it.
        /// </summary>
        private int m_nbBytesToRead = 255;
        private const int BufferSize = 256;
        private object m_readDataLock = new object();

        public ZentevexVirtualSerialClient(IUnitDriverCallbacks driverCallbacks, EntityCaps unitCaps, EntityCaps entityCaps, ConnectParams connectParams)
            : base(driverCallbacks, unitCaps, entityCaps, connectParams)
        {
            m_nbBytesToRead = ZentevexMessageAnalyzer.WrapperConnectionMessage.StructureSize;
            // Ensures no stage handler is attached until Start chooses the first one.
            ClearDataEvent();
        }

        public override void Start()
        {
            // The connection stage goes first because the connection message is expected before
            // any header.
            base.m_ATCPClient.OnDataReceived += ProcessConnectionData;
            base.Start();
        }

        public override void Stop()
        {
            ClearDataEvent();
            m_readData.Clear();
            base.Stop();
        }

        public override void Restart()
        {
            // Drops all handlers and buffered bytes, then resubscribes only the connection stage,
            // so parsing starts over from the connection message.
            ClearDataEvent();
            m_readData.Clear();
            base.m_ATCPClient.OnDataReceived += ProcessConnectionData;
            base.Restart();
        }

        private void ClearDataEvent()
        {
            // Removes all three stages whatever the current one is; removing a delegate that is
            // not subscribed leaves a C# event unchanged.
            base.m_ATCPClient.OnDataReceived -= ProcessReceivedData;
            base.m_ATCPClient.OnDataReceived -= ProcessConnectionData;
            base.m_ATCPClient.OnDataReceived -= ProcessHeaderData;
        }

        public IEnumerator<ITask> SendSerialData(byte[] serialData)
        {
            // The header's size field holds the payload length only, and the header bytes go in
            // front of the payload in one buffer.
            WrapperHeaderMessage header = BuildHeader(WrapperHeaderMessage.MessageType.Req, serialData.Length);
            header.SetBasicType(WrapperHeaderMessage.BasicType.Serial);

            byte[] rawHeaderData = header.GetData();
            var dataLen = rawHeaderData.Length + serialData.Length;
            var dataToSend = new byte[dataLen];
            rawHeaderData.CopyTo(dataToSend, 0);
            serialData.CopyTo(dataToSend, rawHeaderData.Length);

            yield return new SafeIterativeTask(() =>
            {
                return SendUsingCcr(dataToSend);
            });
        }

        /// <summary>
        /// Probes whether the configured serial port accepts a TCP connection on the same IPv4
        /// address, then closes it at once. A connect fault writes its message into responseMsg,
        /// and a missing or non-integer port sets UnknownError.
        /// </summary>
        public IEnumerator<ITask> CheckSerialAvailability(EntityCaps entityCaps, DispatcherQueue m_dispatcherQueue, ResponseMsg responseMsg)
        {
            int aPort = 0;
            ParamValuePair internalParamValuePair;
            TcpClient tcpclt = null;
            if (entityCaps.InternalParams.TryGetValue(ParameterType.kSERIAL_PORT, out internalParamValuePair) && internalParamValuePair.TryGetIntValue(ref aPort))
            {
                tcpclt = new TcpClient();
                tcpclt.ReceiveTimeout = 1000;
                Port<EmptyValue> portAPMResponse = null;
                Port<Exception> portAPMFault = new Port<Exception>();
                UnitDriverBase.CCR.ApmToCcrAdapters.Connect(tcpclt, m_connectParams.IPv4, aPort, ref portAPMResponse, ref portAPMFault);
                yield return Arbiter.Choice(Arbiter.Receive(false, portAPMResponse, (j) => { }), Arbiter.Receive(false, portAPMFault,
                    delegate(Exception exception)
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, exception.Message);
                    }));

                tcpclt.Close();
                tcpclt = null;
            }
            else
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.UnknownError;
            }
        }

        /// <summary>
        /// Ignores data after disposal, then appends under the lock and parses. Exceptions are
        /// rethrown only while the object is not disposed, so errors during teardown are swallowed.
        /// </summary>
        protected void ProcessConnectionData(byte[] receivedData)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                lock (m_readDataLock)
                {
                    m_readData.AddRange(receivedData);
                    ProcessConnectionData();
                }
            }

            catch (Exception exception)
            {
                if (!m_isDisposed)
                {
                    throw exception;
                }
            }
        }

        protected void ProcessConnectionData()
        {
            // With fewer bytes than a connection message nothing is consumed, and later reads add
            // to the buffer. A wrong first byte discards the bytes and restarts.
            if (m_readData.Count >= WrapperConnectionMessage.StructureSize)
            {
                var actualData = m_readData.GetRange(0, WrapperConnectionMessage.StructureSize).ToArray();
                m_readData.RemoveRange(0, WrapperConnectionMessage.StructureSize);

                if (actualData[0] == HeaderVersion) // verify header version
                {
                    WrapperConnectionMessage wrapperConnectionMsg = new WrapperConnectionMessage(actualData);
                    ClientId = wrapperConnectionMsg.ClientId;

                    // change event to receive header data type
                    m_ATCPClient.OnDataReceived -= ProcessConnectionData;
                    // From now on reads go to the header stage, and bytes already buffered past
                    // the connection message are parsed as a header right away.
                    m_ATCPClient.OnDataReceived += ProcessHeaderData;

                    // to treat any data which are already received
                    ProcessHeaderData();
                }
                    
                else
                { Restart(); }
            }
        }

        protected void ProcessHeaderData(byte[] receivedData)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                lock (m_readDataLock)
                {
                    m_readData.AddRange(receivedData);
                    ProcessHeaderData();
                }
            }

            catch (Exception exception)
            {
                if (!m_isDisposed)
                {
                    throw exception;
                }
            }
        }

        protected void ProcessHeaderData()
        {
            if (m_readData.Count >= WrapperHeaderMessage.StructureSize)
            {
                var actualData = m_readData.GetRange(0, WrapperHeaderMessage.StructureSize).ToArray();
                m_readData.RemoveRange(0, WrapperHeaderMessage.StructureSize);

                int rightshift = 3;//Shifting amount, moving the version to the right to allow comparison
                int leftshift = 4;//Mask selecting the extension bit to allow comparison
                int mod = 3;//To get calculate what the message type is

                // The prefix byte is checked in three parts: bits 3 and up must equal
                // HeaderVersion, bit 2 must be clear, and the low two bits must be 0, 1 or 2. For
                // example 0x09 (binary 00001001) passes with 1, 0 and 1, while 0x0B fails because
                // its low bits are 3.
                if (((actualData[0] >> rightshift) == HeaderVersion) && (((actualData[0] & leftshift) == ExtensionBit)) && ((actualData[0] & mod) <= 2)) //full check of the prefix byte from the ME
                {
                    WrapperHeaderMessage wrapperHeaderMessage = new WrapperHeaderMessage(actualData);

                    // A zero-length header has no payload, so the next header is parsed straight
                    // from the remaining bytes; each recursive call consumes one header.
                    if (wrapperHeaderMessage.MessageLenght > 0)
                    {
                        // Must be set before switching stages, because ProcessReceivedData reads
                        // it at once.
                        m_nbBytesToRead = wrapperHeaderMessage.MessageLenght;

                        // change event to receive message data type
                        m_ATCPClient.OnDataReceived -= ProcessHeaderData;
                        m_ATCPClient.OnDataReceived += ProcessReceivedData;

                        ProcessReceivedData();
                    }
                    else
                    { ProcessHeaderData(); }
                }

                else
                { Restart(); }
            }
        }

        /// <summary>
        /// Overrides the base receive handler so raw bytes enter the framing buffer instead of
        /// going straight to the base.
        /// </summary>
        protected override void ProcessReceivedData(byte[] receivedData)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                lock (m_readDataLock)
                {
                    m_readData.AddRange(receivedData);
                    ProcessReceivedData();
                }
            }

            catch (Exception exception)
            {
                if (!m_isDisposed)
                {
                    throw exception;
                }
            }
        }

        protected void ProcessReceivedData()
        {
            // Waits until the whole payload announced by the header is buffered.
            if (m_readData.Count >= m_nbBytesToRead)
            {
                var actualData = m_readData.GetRange(0, m_nbBytesToRead).ToArray();
                m_readData.RemoveRange(0, m_nbBytesToRead);

                // change event to wait a new header
                m_ATCPClient.OnDataReceived += ProcessHeaderData;
                // The header stage is restored before the payload is delivered, and the call after
                // delivery parses any bytes left beyond this payload as the next header.
                m_ATCPClient.OnDataReceived -= ProcessReceivedData;
                // The base class receives only the payload, with the header already stripped.
                base.ProcessReceivedData(actualData);

                ProcessHeaderData();
            }
        }

        private WrapperHeaderMessage BuildHeader(WrapperHeaderMessage.MessageType messageType, int size)
        {
            // Each call takes a new sequence number and stamps the current ClientId and
            // HeaderVersion into the header.
            return WrapperHeaderMessage.BuildHeader(messageType, ClientId, GetAndIncrementSequenceNumber(), size, HeaderVersion);
        }
    }
}
