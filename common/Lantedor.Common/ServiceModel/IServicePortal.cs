namespace Lantedor.ServiceModel
{
    /// <summary>Where services are reached by URI: hosts to create services on, and proxies to services.</summary>
    public interface IServicePortal
    {
        ServiceHostProxy CreateServiceHostProxy(string hostUri);
        ServiceDomainProxy CreateServiceDomainProxy(string serviceDomainUri);
        T CreateServiceProxy<T>(string uri) where T : class;
    }
}
