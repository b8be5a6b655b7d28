// Written from its callers in 051: the outcome of one step of a diagnostic tool.
using System.Collections.Generic;

namespace Lantedor.Diagnostics.Common
{
    public class DiagnosticToolProgressReport
    {
        private readonly List<string> m_details = new List<string>();

        public string DiagToolStepName { get; set; }
        public DiagnosticToolState DiagToolProgressStatus { get; set; } = DiagnosticToolState.Success;
        public IReadOnlyList<string> ProgressDetails => m_details;

        public void AddProgressDetails(string detail)
        {
            m_details.Add(detail);
        }
    }
}
