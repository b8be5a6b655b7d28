using System;
using System.Net;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>
    /// What a communication client needs: the controller's account, its command endpoint and where
    /// to trace. The secure-mode cipher is taken and not used: the channel here is plain.
    /// </summary>
    public class ConnectionParams
    {
        public ConnectionParams(NetworkCredential credential, IVertexCrypto crypto, IPEndPoint endPoint, Action<TraceEvent> trace)
        {
            Credential = credential;
            EndPoint = endPoint;
            Trace = trace ?? (e => { });
        }

        public NetworkCredential Credential { get; private set; }
        public IPEndPoint EndPoint { get; private set; }
        public Action<TraceEvent> Trace { get; private set; }
    }
}
