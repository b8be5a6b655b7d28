using System;
using System.Net;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>What a communication client needs: the controller's account, the cipher, its command endpoint and where to trace.</summary>
    public class ConnectionParams
    {
        public ConnectionParams(NetworkCredential credential, IVertexCrypto crypto, IPEndPoint endPoint, Action<TraceEvent> trace)
        {
            Credential = credential;
            Crypto = crypto;
            EndPoint = endPoint;
            Trace = trace ?? (e => { });
        }

        public NetworkCredential Credential { get; private set; }
        public IVertexCrypto Crypto { get; private set; }
        public IPEndPoint EndPoint { get; private set; }
        public Action<TraceEvent> Trace { get; private set; }
    }
}
