// Written from its callers: the entity filters of 040's reports ([ReportFilter] parameters).
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>What a report filter warns of about its selection.</summary>
    public enum WarningMode
    {
        None = 0,
        NoWarning = None,
        /// <summary>Warns when nothing is selected.</summary>
        WarnIfEmpty,
        /// <summary>Warns when a selected entity no longer exists.</summary>
        EntityExisting,
        Disabled,
        Successful,
    }
}
