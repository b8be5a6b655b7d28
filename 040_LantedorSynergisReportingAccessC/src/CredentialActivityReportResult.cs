namespace Lantedor.Synergis.Reporting.AccessControl
{
	using Lantedor.Sentinel.Common.Enumerations;

    /// <summary>
    /// Stores the result of the credential activity report
    /// </summary>
    public class CredentialActivityReportResult : ActivityReportResultBase
    {
    }
}
