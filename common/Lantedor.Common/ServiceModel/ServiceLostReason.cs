namespace Lantedor.ServiceModel
{
    /// <summary>Why a service was lost.</summary>
    public enum ServiceLostReason
    {
        /// <summary>The service was withdrawn from the portal (destroyed).</summary>
        ServiceUnregistered,
        /// <summary>The process or domain that held it went away.</summary>
        HostLost,
    }
}
