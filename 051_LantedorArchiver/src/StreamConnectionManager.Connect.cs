// The connect of a stream context (missing from the first commit; written from Connect, which
// runs it on the context's coordinator, and from UpdateConnectionInfo and DisconnectImpl, which
// read what it leaves): the request for the encoder's stream through the router (an encryption
// key stream through the local encoder), with the renewal its security needs, set up on the
// context's accessor, then the device asked to show it at the end point.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Lantedor.Archiver.AnalogMonitorController.Common;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Security;
using Lantedor.VideoSurveillance.Common.Crypto;
using Microsoft.Ccr.Core;

namespace Lantedor.Archiver
{
    internal partial class StreamConnectionManager
    {
        private IEnumerator<ITask> ConnectImpl(StreamCoordinator streamCoordinator, Guid encoder, Guid elementary, Guid streamType,
                                               Guid filterEncoder, Guid filterUsage, Guid context, IPEndPoint endPoint)
        {
            try
            {
                Logger.TraceDebug("ConnectImpl: Encoder:{0} Elementary:{1} Type:{2} Filter:{3}/{4} Context:{5} EndPoint:{6}",
                    encoder, elementary, streamType, filterEncoder, filterUsage, context, endPoint);
                var request = new OverlaySetupRequest(BuildUri(encoder, elementary, streamType), encoder, elementary, streamType, context,
                    new StreamingInfo { EndPoint = endPoint, IsMulticast = endPoint != null && IsMulticast(endPoint.Address) });
                var isKey = streamType == StreamingType.EncryptionKey;
                request.ServerCertificate = isKey ? ServerCertificate : LocatorCertificate;
                if (!SecureCommunication)
                {
                    request.RenewalStrategy = new NoStrategy();
                }
                else if (isKey)
                {
                    var certificate = new X509Certificate2(Convert.FromBase64String(ServerCertificate));
                    if (!certificate.HasPrivateKey)
                    {
                        var local = new CertificateSource(SecureMemoryAllocator.None).GetCertificateMatchingThumbprint(certificate.Thumbprint);
                        if (local != null)
                            certificate = local.RealCertificate;
                    }
                    request.ClientCertificate = ServerCertificate;
                    request.RenewalStrategy = new LocalRenewalStrategy(encoder, AgentId, certificate);
                }
                else
                {
                    request.RenewalStrategy = new RoleRenewalStrategy(encoder, m_requester);
                }

                // A context connected again drops the stream it had.
                if (streamCoordinator.StreamAccessor.IsPlaying)
                    streamCoordinator.StreamAccessor.Teardown(false);
                m_actionPort.Post(() => m_setupRequests[context] = request);
                streamCoordinator.StreamAccessor.Setup(request);
                InvokeStartDevice(context, endPoint);
                Logger.TraceInformation("Connect successfully: {0}", request.Uri);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "ConnectImpl failed for encoder {0} in context {1}", encoder, context);
            }
            yield break;
        }

        private static bool IsMulticast(IPAddress address)
        {
            var bytes = address.GetAddressBytes();
            return address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? bytes[0] >= 224 && bytes[0] <= 239 : address.IsIPv6Multicast;
        }
    }
}
