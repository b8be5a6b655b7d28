using Unity;

namespace Lantedor.AccessControl.ReportingServices
{
    /// <summary>Answers the activity log's report queries from the database the reporting subsystem reached.</summary>
    public class ReportingService : IStreamingReportingService
    {
        public ReportingService([Dependency("ReportQueryConnectionString")] string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }
}
