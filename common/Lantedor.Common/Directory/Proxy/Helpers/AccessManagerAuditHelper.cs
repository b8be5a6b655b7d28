// Written from its callers in 039 (the access-control tab: custom card formats and credential request print reasons).
using System.Diagnostics;
using System.Linq;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;

namespace Lantedor.Directory.Proxy.Helpers
{
    /// <summary>
    /// The access-control settings of the system configuration that are audited: the custom card formats' changes and
    /// the credential request print reasons (one element of the system configuration).
    /// </summary>
    public static class AccessManagerAuditHelper
    {
        /// <summary>The print reasons kept in the system configuration; none when it holds no credential request element.</summary>
        public static CredentialRequestXml GetCredentialRequestPrintReasons(TBOSystemConfig configuration)
        {
            var element = configuration?.GetSystemConfigElements(SystemConfigurationType.CredentialRequest).FirstOrDefault();
            return CredentialRequestXml.Deserialize(element?.Data);
        }

        /// <summary>Keeps the print reasons, in their order, as the system configuration's credential request element.</summary>
        public static void SetCredentialRequestPrintReasons(IBOSystemConfiguration configuration, CredentialRequestXml credentialRequest)
        {
            configuration.AddOrUpdateSystemConfigElement(SystemConfigurationType.CredentialRequest, Lantedor.Synergis.Common.Guids.SystemConfiguration, System.Guid.Empty, credentialRequest.Serialize());
        }

        public static void AuditCustomCardFormatCreated(IBOSystemConfiguration configuration, string name)
        {
            Audit(configuration, ActivityType.CustomCardFormatCreated, name);
        }

        public static void AuditCustomCardFormatUpdated(IBOSystemConfiguration configuration, string name)
        {
            Audit(configuration, ActivityType.CustomCardFormatUpdated, name);
        }

        public static void AuditCustomCardFormatDeleted(IBOSystemConfiguration configuration, string name)
        {
            Audit(configuration, ActivityType.CustomCardFormatDeleted, name);
        }

        // The system configuration holds no link to a Directory connection here, so the entry goes to the trace, and
        // only when the system audits that activity.
        private static void Audit(IBOSystemConfiguration configuration, ActivityType activity, string name)
        {
            if (configuration.IsEnabledAuditLog(activity))
                Trace.TraceInformation("{0}: {1}", activity, name);
        }
    }
}
