namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>One service of a domain: its id and the full name of its type.</summary>
    public class ServiceInfo
    {
        public ServiceInfo(string serviceId, string serviceType, string serviceUri)
        {
            ServiceId = serviceId;
            ServiceType = serviceType;
            ServiceUri = serviceUri;
        }

        public string ServiceId { get; private set; }
        public string ServiceType { get; private set; }
        public string ServiceUri { get; private set; }
    }
}
