using System;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.AccessControl.AccessManager.Logging
{
    /// <summary>
    /// Writes the role's events into its activity logging database (handed to the role by its
    /// reporting subsystem when it comes up).
    /// </summary>
    public interface IReportingEventWriter
    {
        /// <summary>Logs a custom event with the access control entities it relates to (null when none).</summary>
        void LogCustomEvent(CustomEvent customEvent, Guid? unit, Guid? accessPointGroup, Guid? device, Guid? accessPoint,
            Guid? cardholder, Guid? credential, string credentialUniqueId, Guid? accessRule);
    }
}
