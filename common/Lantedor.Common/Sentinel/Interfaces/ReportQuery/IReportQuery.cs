namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    /// <summary>A report query that the Directory routes to the role that answers it.</summary>
    public interface IReportQuery
    {
    }
}
