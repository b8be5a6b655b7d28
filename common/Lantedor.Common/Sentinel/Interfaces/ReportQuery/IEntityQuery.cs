// Written from its callers in 039 (drill-downs constrain it before a search, content builders fill it to prefetch).
namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    /// <summary>A query for directory entities.</summary>
    public interface IEntityQuery : IQuery
    {
    }
}
