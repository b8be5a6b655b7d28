/*
 * Connects to a unit over TCP, pulls JPEG 2000 frames out of the byte stream and hands them to a
 * streamer that packetizes and forwards them to a destination. Received TCP data goes straight
 * into the parser, and the streamer reads parsed frames from it. Start must run as a CCR iterator:
 * it starts the streamer, connects, waits for the connection, then sends the stream code.
 */
using System.Net;
using System.Collections.Generic;
using System.Text;
using PacketForwarder;
using Microsoft.Ccr.Core;
using UnitDriverCommon;
using UnitDriverBase;

namespace NordaDex
{
    public class NormetorJpeg2000Stream
    {
        private AsyncTcpClient m_tcpClient;
        private Streamer m_streamer;
        private NormetorJpeg2000StreamParser m_streamParser;
        private string streamCode;
        private Port<EmptyValue> m_connectionPort;

        private const int StreamPort = 8888;

        public NormetorJpeg2000Stream(IPAddress destinationAddress, int destinationPort, string vecToken, ConnectionType connectionType)
        {
            m_connectionPort = new Port<EmptyValue>();
            m_streamParser = new NormetorJpeg2000StreamParser();
            m_tcpClient = new AsyncTcpClient();
            Forwarder forwarder = new Forwarder(destinationAddress.ToString(), destinationPort, connectionType, null);
            IPacketizer packetizer = new JPEGPacketizer.JPEGPacketizer();
            m_streamer = new Streamer(forwarder, m_streamParser, packetizer);
            // Bytes reach the parser from the moment the client is created, but the parser ignores
            // them until its receiving flag is turned on.
            m_tcpClient.OnDataReceived += new AsyncTcpClient.OnDataReceivedDelegate(m_streamParser.ReceiveStreamData);

            // Needs vecToken to have at least two characters, or Substring throws; for example
            // "abc07" gives the code "J2K07".
            streamCode = vecToken.Substring(vecToken.Length - 2);
            streamCode = "J2K" + streamCode;
        }

        public IEnumerator<ITask> Start(ResponseMsg responseMsg, string unitIp)
        {
            // If the streamer fails to start, the error is set and the iterator ends before any
            // TCP connection is made.
            if (!m_streamer.StartStreaming())
            {
                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnknownError, "An error occured while starting the stream.");
                yield break;
            }
            m_tcpClient.OnConnection += new AsyncTcpClient.OnConnectionDelegate(OnConnection);
            m_tcpClient.Start(IPAddress.Parse(unitIp), StreamPort);
            // Suspends the iterator until OnConnection posts to the port, so the stream code is
            // never sent before the socket is connected.
            yield return m_connectionPort.Receive();

            ASCIIEncoding enc = new ASCIIEncoding();
            byte[] streamIdBytes = enc.GetBytes(streamCode);
            yield return new SafeIterativeTask(() => m_tcpClient.SendUsingCcr(streamIdBytes));
        }

        public void OnConnection()
        {
            // Unhooks itself so that a later reconnection does not post to the port again.
            m_tcpClient.OnConnection -= OnConnection;
            m_connectionPort.Post(EmptyValue.SharedInstance);
        }

        public void Close()
        {
            // The client is stopped and unhooked before the streamer stops, so no data reaches the
            // parser while the streamer shuts down.
            m_tcpClient.Stop();
            m_tcpClient.OnDataReceived -= m_streamParser.ReceiveStreamData;
            m_tcpClient.OnConnection -= OnConnection;
            m_tcpClient.Dispose();
            m_streamer.StopStreaming();
            m_streamer.Dispose();
        }
    }
}
