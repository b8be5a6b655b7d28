namespace Lantedor.ServiceModel.Publishing.Core
{
    /// <summary>The service domain (and portal) of this process, which its role or agent sets once it is initialized.</summary>
    public static class GlobalServiceHost
    {
        private static ServiceDomain s_serviceDomain;

        public static bool IsServiceDomainSet
        {
            get { return s_serviceDomain != null; }
        }

        public static ServiceDomain ServiceDomain
        {
            get { return s_serviceDomain; }
        }

        public static ServicePortal ServicePortal
        {
            get { return s_serviceDomain == null ? null : s_serviceDomain.Portal; }
        }

        public static void SetServiceDomain(ServiceDomain serviceDomain)
        {
            s_serviceDomain = serviceDomain;
        }
    }
}
