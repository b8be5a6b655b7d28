/*
 * Wraps an IP address handed out for a gateway stream so that disposing the wrapper gives it back.
 * The role-backed subclass asks the media gateway role to release the address when it is disposed.
 */
using System.Collections.Concurrent;
using System.Net;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Monitoring;
using Lantedor.Media.Gateway.Configuration;
using Lantedor.Media.Gateway.Role;
using Lantedor.Net;
using Lantedor.Threading.Tasks;

namespace Lantedor.Media.Gateway.Agent
{
    internal class AllocatedAddress : Disposable
    {
        public IPAddress Address { get; private set; }

        public AllocatedAddress(IPAddress allocatedAddress)
        {
            Address = allocatedAddress;
        }
    }

    internal class RoleAllocatedAddress : AllocatedAddress
    {
        private readonly IMediaGatewayRole m_gatewayRole;

        public RoleAllocatedAddress(IPAddress allocatedAddress, IMediaGatewayRole gatewayRole) : base(allocatedAddress)
        {
            Guard.ArgumentNotNull(gatewayRole, "role");
            m_gatewayRole = gatewayRole;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // The release is started but not awaited, so Dispose returns before the role has freed
            // the address.
            m_gatewayRole.ReleaseAddressAsync(Address).FireAndForget();
        }
    }
}
