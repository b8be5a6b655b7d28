/*
 * A plain settings holder for the cloud-gateway connection, with no checks; unset values stay
 * null, zero or TimeSpan.Zero until assigned.
 */
using System;

namespace Lantedor.AccessControl.UnitManagement.Azure
{
    /// <summary>How the role reaches its cloud-gateway units.</summary>
    public class AzureConfiguration
    {
        public string CertificateThumbprint { get; set; }
        public string GatewayBaseAddress { get; set; }
        public int OfflineEventsThreshold { get; set; }
        public string TenantId { get; set; }
        public TimeSpan UnitPollingDelay { get; set; }
    }
}
