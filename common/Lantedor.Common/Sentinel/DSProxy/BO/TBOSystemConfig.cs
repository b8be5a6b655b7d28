// Written from its callers in 039 (the access-control property page and the custom card format editor).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Credentials;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of the system configuration.</summary>
    public abstract class TBOSystemConfig : TBOEntity
    {
        /// <summary>The licence of the system.</summary>
        public abstract TLicenseInfo License { get; }

        /// <summary>The card formats of the system, the custom ones included.</summary>
        public abstract CardFormatProvider CardFormatProvider { get; }

        /// <summary>How many days before its expiration a credential is reported as expiring; 0 for never.</summary>
        public abstract int CredentialExpireInXDays { get; set; }

        /// <summary>Whether an operator must file an incident to override a door.</summary>
        public abstract bool ForceIncidentToOverrideDoor { get; set; }

        /// <summary>The largest cardholder picture accepted, in KB.</summary>
        public abstract int MaxImageFileSizeInKB { get; set; }

        /// <summary>The elements of the given type, each with its stored number.</summary>
        public abstract List<Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.SystemConfigData> GetSystemConfigElements(SystemConfigurationType type);

        /// <summary>Adds an element of the given type; false when it was refused.</summary>
        public abstract bool AddSystemConfigElement(SystemConfigurationType type, string data);

        /// <summary>Replaces the element with this stored number; false when there is none.</summary>
        public abstract bool UpdateSystemConfigElement(SystemConfigurationType type, int elementId, string data);

        /// <summary>Removes the element with this stored number (of the given owner, empty for any); false when there is none.</summary>
        public abstract bool RemoveSystemConfigElement(SystemConfigurationType type, int elementId, Guid ownerId);
    }
}
