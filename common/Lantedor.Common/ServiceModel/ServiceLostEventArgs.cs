using System;

namespace Lantedor.ServiceModel
{
    /// <summary>A service that a proxy reached was withdrawn from the portal.</summary>
    public class ServiceLostEventArgs : EventArgs
    {
        public ServiceLostEventArgs(string serviceUri)
        {
            ServiceUri = serviceUri;
        }

        public string ServiceUri { get; private set; }
    }
}
