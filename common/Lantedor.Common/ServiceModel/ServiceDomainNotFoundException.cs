using System;

namespace Lantedor.ServiceModel
{
    /// <summary>The service domain addressed does not exist on its host.</summary>
    public class ServiceDomainNotFoundException : Exception
    {
        public ServiceDomainNotFoundException(string serviceDomainUri)
            : base("The service domain " + serviceDomainUri + " does not exist.")
        {
        }
    }
}
