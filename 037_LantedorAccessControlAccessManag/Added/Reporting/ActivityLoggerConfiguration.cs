using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.AccessControl.Reporting.Services
{
    /// <summary>What the activity log is set to keep: the role's settings and the event history section.</summary>
    public class ActivityLoggerConfiguration
    {
        public XmlAccessManager AccessManager { get; private set; }
        public AccessControlEventHistoryConfig EventHistory { get; private set; }

        public static ActivityLoggerConfiguration FromAccessManagerConfig(XmlAccessManager accessManager, AccessControlEventHistoryConfig eventHistory)
        {
            return new ActivityLoggerConfiguration { AccessManager = accessManager, EventHistory = eventHistory };
        }
    }
}
