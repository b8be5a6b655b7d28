/*
 * Holds the settings a host reads when it creates a service domain, and every one of them can
 * still be set after construction. The two shorter constructors fill the assembly set with
 * AssemblySet.DefaultId.
 */
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.ServiceModel
{
    /// <summary>What a service host needs to create a service domain: its id, assembly set, loading strategy and process.</summary>
    public class ServiceDomainCreationInfo
    {
        /// <summary>
        /// Sets only the assembly set. ServiceDomainId and ProcessName stay null, and
        /// LoadingStrategy keeps its enum's zero value until someone sets them.
        /// </summary>
        public ServiceDomainCreationInfo()
        {
            AssemblySetId = AssemblySet.DefaultId;
        }

        /// <summary>
        /// Chains to the full constructor and passes null as the process name.
        /// </summary>
        public ServiceDomainCreationInfo(string serviceDomainId, LoadingStrategyType loadingStrategy)
            : this(AssemblySet.DefaultId, serviceDomainId, loadingStrategy, null)
        {
        }

        public ServiceDomainCreationInfo(string assemblySetId, string serviceDomainId, LoadingStrategyType loadingStrategy, string processName)
        {
            AssemblySetId = assemblySetId;
            ServiceDomainId = serviceDomainId;
            LoadingStrategy = loadingStrategy;
            ProcessName = processName;
        }

        public string AssemblySetId { get; set; }
        public string ServiceDomainId { get; set; }
        public LoadingStrategyType LoadingStrategy { get; set; }
        public string ProcessName { get; set; }
    }
}
