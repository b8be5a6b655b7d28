// Written from its callers: 040's area presence report (its drill-down configuration).
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>How a report may be opened from another report's row.</summary>
    public interface IDrillDownConfiguration
    {
        /// <summary>False when the report cannot be opened on an entity of a federated system.</summary>
        bool SupportsFederated { get; }
    }
}
