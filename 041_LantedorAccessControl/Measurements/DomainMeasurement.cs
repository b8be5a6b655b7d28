using System.Diagnostics;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.Domain.Monitoring
{
    /// <summary>The domain's measurements of its units.</summary>
    public static class DomainMeasurement
    {
        /// <summary>How many units are connected.</summary>
        public sealed class UnitsConnectedCountMeasurement : Measurement<int>
        {
            public UnitsConnectedCountMeasurement(int value) : base(value) { }
        }
        /// <summary>How many units are synchronizing.</summary>
        public sealed class UnitsSynchronizingCountMeasurements : Measurement<int>
        {
            public UnitsSynchronizingCountMeasurements(int value) : base(value) { }
        }
    }
}
