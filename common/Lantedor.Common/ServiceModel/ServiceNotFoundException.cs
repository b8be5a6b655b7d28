using System;

namespace Lantedor.ServiceModel
{
    /// <summary>No service is published at the URI a proxy was asked for.</summary>
    public class ServiceNotFoundException : InvalidOperationException
    {
        public ServiceNotFoundException(string message) : base(message)
        {
        }
    }
}
