/*
 * Builds SecurityInformationSource instances whose strategy depends on the datastore proxy.
 * Without a proxy it uses NoStrategy and no certificate. With a proxy it needs the media router
 * server certificate, throwing during log off when that certificate is absent. It passes the
 * certificate on only when RTSPS is supported, and picks the PTZ or the media token strategy for
 * the camera.
 */
using System;
using Lantedor.Platform.Security.Utilities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Class to build <see cref="SecurityInformationSource"/> strongly typed
    /// </summary>
    public class SecurityInformationSourceBuilder
    {
        private readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// Constructor
        /// </summary>
        public SecurityInformationSourceBuilder(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
        }

        /// <summary>
        /// Static build
        /// </summary>
        public static SecurityInformationSource Build(
            string friendlyName,
            IDatastoreProxy proxy,
            Guid cameraGuid,
            bool isForPtzAgent = false)
        {
            return new SecurityInformationSourceBuilder(proxy).Build(friendlyName, cameraGuid, isForPtzAgent);
        }

        public SecurityInformationSource Build(
            string friendlyName,
            Guid cameraGuid,
            bool isForPtzAgent = false)
        {
            if (m_proxy == null)
            {
                return new SecurityInformationSource(friendlyName, new NoStrategy());
            }

            if (m_proxy.NetworkManager.MediaRouterServerCertificate == null)
            {
                throw new SecurityValidationDuringLogOffException("Security information cannot be retrieved during log off.");    
            }
            
            // An empty certificate string makes the built source add no token header.
            var mediaRouteCertificateBase64 = m_proxy.NetworkManager.SupportsRtsps
                ? Convert.ToBase64String(m_proxy.NetworkManager.MediaRouterServerCertificate.RawData)
                : string.Empty;
            if (isForPtzAgent)
            {
                return new SecurityInformationSource(
                    friendlyName,
                    new DirectoryPtzStreamAccessTokenRenewalStrategy(m_proxy, cameraGuid),
                    mediaRouteCertificateBase64);
            }
            return new SecurityInformationSource(
                friendlyName,
                new DirectoryMediaAccessTokenRenewalStrategy(m_proxy, cameraGuid),
                mediaRouteCertificateBase64);
        }

        /// <summary>
        /// Returns a factory only; callers can add it to a source through AddRenewalStrategy or
        /// pass it with an invalidation.
        /// </summary>
        public ITokenRenewalStrategyFactory BuildMediaAnnounceStrategy(Guid entity)
        {
            if (m_proxy == null)
            {
                return new NoStrategy();
            }

            return new DirectoryAnnounceTokenRenewalStrategy(m_proxy, entity);
        }
    }
}
