using System.Collections.Generic;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.ServiceModel.ServiceInterfaces
{
    /// <summary>A service domain's own service ("ServiceController"): lists the services the domain holds.</summary>
    public interface IServiceController
    {
        IEnumerable<ServiceInfo> GetServices();
    }
}
