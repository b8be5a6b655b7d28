namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    /// <summary>A report query that the Directory routes to the role that answers it.</summary>
    public interface IReportQuery
    {
        /// <summary>What the query asks for (045 picks its database query by it).</summary>
        Lantedor.Synergis.Common.Enumerations.ReportQueryType ReportQueryType { get; }

        /// <summary>Tells one run of a query from another.</summary>
        System.Guid UniqueId { get; }
    }
}
