namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Troubleshooter report result.
    /// </summary>
    public class TroubleshooterReportResult : AccessControlReportResult
    {
    }
}
