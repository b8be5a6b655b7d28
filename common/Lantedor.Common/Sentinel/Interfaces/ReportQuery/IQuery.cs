// Written from its callers in 049 (search providers) and 040 (reports create their query as one).
namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    /// <summary>A query built by a report or search provider and sent to the Directory.</summary>
    public interface IQuery
    {
    }
}
