using System;

namespace Lantedor.ServiceModel
{
    /// <summary>A service of a domain, by its id.</summary>
    public class ServiceEventArgs : EventArgs
    {
        public ServiceEventArgs(string serviceId)
        {
            ServiceId = serviceId;
        }

        public string ServiceId { get; private set; }
    }
}
