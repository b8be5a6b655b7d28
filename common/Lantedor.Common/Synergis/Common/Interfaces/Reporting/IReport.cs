// Written from its callers: the report merge methods of 040 (report.Fields) that ReportMergingMethods runs.
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>A report of the client, as its merge methods see it.</summary>
    public interface IReport
    {
        /// <summary>The fields the report shows.</summary>
        IFieldCollection Fields { get; }
    }
}
