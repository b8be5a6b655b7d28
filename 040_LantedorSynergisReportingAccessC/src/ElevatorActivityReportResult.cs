using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Managers;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// A result of the <see cref="ElevatorActivityReport"/>.
    /// </summary>
    public class ElevatorActivityReportResult : AccessPointGroupActivityReportResult
    {
    }
}
