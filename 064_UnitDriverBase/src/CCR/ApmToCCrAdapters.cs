/*
 * Wraps .NET Begin/End asynchronous calls for web requests, streams, UDP, TCP, RTSP, and also the
 * event-based Ping, so that each outcome is posted to CCR ports. A result goes to a success port
 * and an exception goes to an exception port. Most operations come in pairs. The ref-port overload
 * creates any missing port, then starts the Begin call with a callback from
 * ApmResultToCcrResultFactory.Create that runs the matching End call. The convenience overload
 * passes null ports, lets the first overload fill them, and returns them as a PortSet. Web
 * requests are also tracked by one shared static timeout manager from start until their completion
 * callback runs.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Lantedor.Net.Streaming.Rtsp;
using Microsoft.Ccr.Core;
using Lantedor.Net.Streaming.Rtsp.Client;

namespace UnitDriverBase.CCR
{
    public static class ApmToCcrAdapters
    {
        /// <summary>
        /// Single value shared by every web request that s_timeoutManager tracks.
        /// </summary>
        private const int RequestTimeout = 65000;

        /// <summary>
        /// Static, so every web request from every caller and thread goes through this one manager;
        /// AddRequest returns a node that RemoveRequest later takes back.
        /// </summary>
        static WebRequestTimeoutManager s_timeoutManager = new WebRequestTimeoutManager(RequestTimeout);

        /// <summary>
        /// Both ports are passed by ref so a null from the caller is replaced and the new instance
        /// flows back; the convenience overloads rely on this to build their PortSet.
        /// </summary>
        private static void EnsurePortsExist<T>(ref Port<T> portSuccess, ref Port<Exception> portException)
        {
            EnsurePortExists(ref portSuccess);
            EnsurePortExists(ref portException);
        }

        /// <summary>
        /// Only a null port is replaced; a port the caller supplies is kept, so several operations
        /// can post to the same port.
        /// </summary>
        private static void EnsurePortExists<T>(ref Port<T> port)
        {
            if (port == null)
                port = new Port<T>();
        }

        /// <summary>
        /// Passes null ports so the ref overload creates both, then returns them together for the
        /// caller to wait on a stream or an exception.
        /// </summary>
        public static PortSet<System.IO.Stream, Exception> GetRequestStream(WebRequest webRequest)
        {
            Port<System.IO.Stream> portStream = null;
            Port<Exception> portError = null;
            GetRequestStream(webRequest, ref portStream, ref portError);
            return new PortSet<System.IO.Stream, System.Exception>(portStream, portError);
        }

        public static void GetRequestStream(WebRequest webRequest, ref Port<System.IO.Stream> portStream, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portStream, ref portException);            
            // Registered before BeginGetRequestStream so requestNode is already assigned when the
            // lambda below captures it, even if the callback runs at once.
            var requestNode = s_timeoutManager.AddRequest(webRequest);
            webRequest.BeginGetRequestStream(ApmResultToCcrResultFactory.Create<System.IO.Stream>(portStream, portException, ar =>
            {
                // Removed before EndGetRequestStream, because End may throw; this order stops
                // tracking the request on success and failure alike.
                s_timeoutManager.RemoveRequest(requestNode);
                return webRequest.EndGetRequestStream(ar);
            }), null);
        }

        public static PortSet<WebResponse, Exception> GetResponse(WebRequest webRequest)
        {
            Port<WebResponse> portResponse = null;
            Port<Exception> portError = null;
            GetResponse(webRequest, ref portResponse, ref portError);
            return new PortSet<WebResponse, Exception>(portResponse, portError);
        }

        public static void GetResponse(WebRequest webRequest, ref Port<WebResponse> portWebResponse, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portWebResponse, ref portException);
            // Same pattern as GetRequestStream: the request is tracked before it starts and
            // released in the completion callback.
            var requestNode = s_timeoutManager.AddRequest(webRequest);
            webRequest.BeginGetResponse(ApmResultToCcrResultFactory.Create<WebResponse>(portWebResponse, portException, ar =>
            {
                // Released ahead of EndGetResponse so that an HTTP error thrown by End still
                // untracks the request.
                s_timeoutManager.RemoveRequest(requestNode);
                return webRequest.EndGetResponse(ar);
            }), null);
        }

        public static PortSet<int, Exception> Read(System.IO.Stream stream, byte[] buffer, int offset, int count)
        {
            Port<int> portInt32 = null;
            Port<Exception> portError = null;
            Read(stream, buffer, offset, count, ref portInt32, ref portError);
            return new PortSet<int, System.Exception>(portInt32, portError);
        }

        public static void Read(System.IO.Stream stream, byte[] buffer, int offset, int count, ref Port<int> portInt32, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portInt32, ref portException);
            // EndRead is passed as a method group; the posted int is the byte count, which a
            // Stream reports as 0 at end of stream.
            stream.BeginRead(buffer, offset, count, ApmResultToCcrResultFactory.Create<int>(portInt32, portException, stream.EndRead), null);
        }

        public static PortSet<EmptyValue, Exception> Write(System.IO.Stream stream, byte[] buffer, int offset, int count)
        {
            Port<EmptyValue> portEmptyValue = null;
            Port<Exception> portError = null;
            Write(stream, buffer, offset, count, ref portEmptyValue, ref portError);
            return new PortSet<EmptyValue, Exception>(portEmptyValue, portError);
        }

        public static void Write(System.IO.Stream stream, byte[] buffer, int offset, int count, ref Port<EmptyValue> portEmptyValue, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portEmptyValue, ref portException);
            // EndWrite returns nothing, so the lambda posts the shared EmptyValue as the
            // completion signal; a failure in EndWrite goes to the exception port instead.
            stream.BeginWrite(buffer, offset, count, ApmResultToCcrResultFactory.Create(portEmptyValue, portException, ar => { stream.EndWrite(ar); return EmptyValue.SharedInstance; }), null);
        }

        public static PortSet<EmptyValue, Exception> Send(UdpClient client, IPEndPoint ipEndPoint, byte[] buffer)
        {
            Port<EmptyValue> portEmptyValue = null;
            Port<Exception> portError = null;
            // Sends the whole buffer; a null buffer throws here, synchronously, before any port is
            // created.
            Send(client, ipEndPoint, buffer, buffer.Length, ref portEmptyValue, ref portError);
            return new PortSet<EmptyValue, Exception>(portEmptyValue, portError);
        }

        public static void Send(UdpClient client, IPEndPoint ipEndPoint, byte[] buffer, int length, ref Port<EmptyValue> portEmptyValue, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portEmptyValue, ref portException);
            client.BeginSend(buffer, length, ipEndPoint, ApmResultToCcrResultFactory.Create(portEmptyValue, portException, ar => { client.EndSend(ar); return EmptyValue.SharedInstance; }), null);
        }

        public static PortSet<Tuple<IPEndPoint, byte[]>, Exception> Receive(UdpClient client)
        {
            Port<Tuple<IPEndPoint, byte[]>> portResponse = null;
            Port<Exception> portError = null;
            Receive(client, ref portResponse, ref portError);
            return new PortSet<Tuple<IPEndPoint, byte[]>, Exception>(portResponse, portError);
        }

        public static void Receive(UdpClient client, ref Port<Tuple<IPEndPoint, byte[]>> portResponse, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portResponse, ref portException);            
            // EndReceive fills ipEndPoint with the sender, so each posted tuple pairs the remote
            // endpoint with the datagram bytes.
            client.BeginReceive(ApmResultToCcrResultFactory.Create(portResponse, portException, ar => { IPEndPoint ipEndPoint = null; var data = client.EndReceive(ar, ref ipEndPoint); return new Tuple<IPEndPoint, byte[]>(ipEndPoint, data); }), null);
        }

        public static PortSet<Socket, Exception> AcceptSocket(TcpListener listener)
        {
            Port<Socket> portSocket = null;
            Port<Exception> portError = null;
            AcceptSocket(listener, ref portSocket, ref portError);
            return new PortSet<Socket, Exception>(portSocket, portError);
        }

        public static void AcceptSocket(TcpListener listener, ref Port<Socket> portSocket, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portSocket, ref portException);
            // Each call accepts only one pending connection; to accept again, call it again.
            listener.BeginAcceptSocket(ApmResultToCcrResultFactory.Create<Socket>(portSocket, portException, listener.EndAcceptSocket), null);
        }

        public static void AcceptTcpClient(TcpListener listener, ref Port<TcpClient> portTcpClient, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portTcpClient, ref portException);
            listener.BeginAcceptTcpClient(ApmResultToCcrResultFactory.Create<TcpClient>(portTcpClient, portException, listener.EndAcceptTcpClient), null);
        }

        /// <summary>
        /// Connects the specified TCP client to the specified IP address and socket port.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="address">The IP address.</param>
        /// <param name="socketPort">The socket port.</param>
        /// <param name="portEmptyValue">The port empty value.</param>
        /// <param name="portException">The port exception.</param>
        public static void Connect(TcpClient client, IPAddress address, int socketPort, ref Port<EmptyValue> portEmptyValue, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portEmptyValue, ref portException);
            // The lambda turns the void EndConnect into an EmptyValue post, so a connection
            // failure reaches portException.
            client.BeginConnect(address, socketPort, ApmResultToCcrResultFactory.Create(portEmptyValue, portException, ar => { client.EndConnect(ar); return EmptyValue.SharedInstance; }), null);
        }

        /// <summary>
        /// Connects the specified TCP client to the specified addresses list, try the first address one by one returns when a success happens.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="addresses">The addresses.</param>
        /// <param name="socketPort">The socket port.</param>
        /// <param name="portEmptyValue">The port empty value.</param>
        /// <param name="portException">The port exception.</param>
        public static void Connect(TcpClient client, IPAddress[] addresses, int socketPort, ref Port<EmptyValue> portEmptyValue, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portEmptyValue, ref portException);
            // The TcpClient address-array overload tries each address itself; this wrapper makes
            // one Begin call and posts a single outcome.
            client.BeginConnect(addresses, socketPort, ApmResultToCcrResultFactory.Create(portEmptyValue, portException, ar => { client.EndConnect(ar); return EmptyValue.SharedInstance; }), null);
        }

        public static PortSet<EmptyValue, Exception> Connect(TcpClient client, string host, int socketPort)
        {
            Port<EmptyValue> portEmptyValue = null;
            Port<Exception> portError = null;
            Connect(client, host, socketPort, ref portEmptyValue, ref portError);
            return new PortSet<EmptyValue, Exception>(portEmptyValue, portError);
        }

        public static void Connect(TcpClient client, string host, int socketPort, ref Port<EmptyValue> portEmptyValue, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portEmptyValue, ref portException);
            // The host-name form of BeginConnect resolves the name inside the same asynchronous
            // operation.
            client.BeginConnect(host, socketPort, ApmResultToCcrResultFactory.Create(portEmptyValue, portException, ar => { client.EndConnect(ar); return EmptyValue.SharedInstance; }), null);
        }

        public static void Ping(IPAddress ip, ref Port<EmptyValue> portEmptyValue, ref Port<Exception> portException, int nbRetries)
        {
            EnsurePortsExist(ref portEmptyValue, ref portException);
            // A new Ping object is created for each call; the factory receives it along with the
            // ports, retry count and address, so the handler it returns has everything it needs to
            // post the outcome.
            Ping ping = new Ping();
            ping.PingCompleted += PingResultToCCrResultFactory.Create(ping, portEmptyValue, portException, nbRetries, ip);
            // The result arrives only through PingCompleted, so the handler must be attached
            // before this call; the user token is null.
            ping.SendAsync(ip, null);
        }

        /// <summary>
        /// With the default of nbRetries set to 0, the target is passed to the handler factory with
        /// no retries requested.
        /// </summary>
        public static PortSet<EmptyValue, Exception> Ping(IPAddress ip, int nbRetries = 0)
        {
            Port<EmptyValue> portEmptyValue = null;
            Port<Exception> portError = null;
            Ping(ip, ref portEmptyValue, ref portError, nbRetries);
            return new PortSet<EmptyValue, Exception>(portEmptyValue, portError);
        }

        public static void Describe(RtspClient rtspClient, RtspUrl rtspUrl, ref Port<RtspRequestStatus> portRtspRequestStatus, ref Port<Exception> portException)
        {
            EnsurePortsExist(ref portRtspRequestStatus, ref portException);
            // The second argument of BeginDescribe is passed as null; EndDescribe gives the
            // RtspRequestStatus posted on success.
            rtspClient.BeginDescribe(rtspUrl, null, ApmResultToCcrResultFactory.Create<RtspRequestStatus>(portRtspRequestStatus, portException, ar => rtspClient.EndDescribe(ar)), null);
        }

        public static PortSet<RtspRequestStatus, Exception> Describe(RtspClient rtspClient, RtspUrl rtspUrl)
        {
            Port<RtspRequestStatus> portRtspRequestStatus = null;
            Port<Exception> portError = null;
            Describe(rtspClient, rtspUrl, ref portRtspRequestStatus, ref portError);
            return new PortSet<RtspRequestStatus, Exception>(portRtspRequestStatus, portError);
        }

    }
}
