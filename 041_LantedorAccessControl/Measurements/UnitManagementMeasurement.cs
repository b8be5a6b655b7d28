using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.UnitManagement.Monitoring
{
    /// <summary>Unit management's measurements of the extensions' events.</summary>
    public static class UnitManagementMeasurement
    {
        /// <summary>How long a batch of extension events waited for the activity log.</summary>
        public sealed class ExtensionEventsActivityLoggerRendezVousDuration : Measurement<Stopwatch>
        {
            public ExtensionEventsActivityLoggerRendezVousDuration(Stopwatch value) : base(value) { }
        }
        /// <summary>How long processing an extension event took.</summary>
        public sealed class ExtensionEventProcessingTimeMeasurement : Measurement<Stopwatch>
        {
            public ExtensionEventProcessingTimeMeasurement(Stopwatch value) : base(value) { }
        }
        /// <summary>How many extension events were waiting.</summary>
        public sealed class ExtensionEventsQueueDepthMeasurement : Measurement<int>
        {
            public ExtensionEventsQueueDepthMeasurement(int value) : base(value) { }
        }
        /// <summary>How many extension events a batch held.</summary>
        public sealed class ExtensionEventBatchSizeMeasurement : Measurement<int>
        {
            public ExtensionEventBatchSizeMeasurement(int value) : base(value) { }
        }
        /// <summary>How many extension events came since the last measurement.</summary>
        public sealed class ExtensionEventEventRate : Measurement<int>
        {
            public ExtensionEventEventRate(int value) : base(value) { }
        }
    }
}
