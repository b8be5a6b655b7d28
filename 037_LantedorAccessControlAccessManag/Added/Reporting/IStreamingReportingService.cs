namespace Lantedor.AccessControl.ReportingServices
{
    /// <summary>The service that answers the activity log's report queries.</summary>
    public interface IStreamingReportingService
    {
        /// <summary>The activity log's database the answers are read from.</summary>
        string ConnectionString { get; }
    }
}
