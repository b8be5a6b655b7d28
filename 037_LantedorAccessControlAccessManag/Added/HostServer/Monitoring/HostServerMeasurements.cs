using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.AccessManager.HostServer.Monitoring
{
    /// <summary>The host server's measurements of the commands it processes, by kind of entity (T).</summary>
    public static class HostServerMeasurements
    {
        /// <summary>How many commands were processed since the last measurement.</summary>
        public sealed class CommandProcessingRate<T> : Measurement<int>
        {
            public CommandProcessingRate(int value) : base(value) { }
        }

        /// <summary>How many commands were waiting.</summary>
        public sealed class CommandQueueDepth<T> : Measurement<int>
        {
            public CommandQueueDepth(int value) : base(value) { }
        }

        /// <summary>How long processing a batch of commands took.</summary>
        public sealed class CommandBatchProcessingDuration<T> : Measurement<Stopwatch>
        {
            public CommandBatchProcessingDuration(Stopwatch value) : base(value) { }
        }
    }
}
