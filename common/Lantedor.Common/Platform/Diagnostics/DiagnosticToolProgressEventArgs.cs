// Written from its callers in 051.
using System;
using Lantedor.Diagnostics.Common;

namespace Lantedor.Platform.Diagnostics
{
    /// <summary>
    /// Reports the progress of a diagnostic tool run: a report and a percentage, stored as given
    /// with no range check. Id and SessionId stay null until assigned.
    /// </summary>
    public class DiagnosticToolProgressEventArgs : EventArgs
    {
        public DiagnosticToolProgressEventArgs(DiagnosticToolProgressReport report, int percent)
        {
            Report = report;
            Percent = percent;
        }

        public string Id { get; set; }
        public string SessionId { get; set; }
        public DiagnosticToolProgressReport Report { get; }
        public int Percent { get; }
    }
}
