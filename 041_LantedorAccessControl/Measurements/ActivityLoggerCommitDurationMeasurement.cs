using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.Reporting.Monitoring
{
    /// <summary>How long committing the activity log took.</summary>
    public sealed class ActivityLoggerCommitDurationMeasurement : Measurement<Stopwatch>
    {
        public ActivityLoggerCommitDurationMeasurement(Stopwatch value) : base(value) { }
    }
}
