// Written from its callers in 040 (whether a report's export holds every row or the page shown).
using System;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Says whether exporting the report runs it again for every row rather than exporting the rows shown.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ExportFullReportAttribute : Attribute
    {
        public ExportFullReportAttribute(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; private set; }
    }
}
