/*
 * Subscribes to a measurement stream and traces each measurement's type name at debug level until
 * disposed.
 */
using System;
using Lantedor.AccessControl.Utils;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Writes each measurement it is given to the debug log.</summary>
    public class LogMeasurements : IMeasurementConsumerService, IDisposable
    {
        private readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(LogMeasurements));
        private IDisposable m_subscription;

        public void Subscribe(IObservable<IMeasurement> source)
        {
            // The null-conditional call skips the trace whenever Debug is null.
            m_subscription = source.Subscribe(m => m_logger.Debug?.Trace("Measurement {0}", m.GetType().Name));
        }

        public void Dispose()
        {
            // Safe to call even if Subscribe was never called.
            m_subscription?.Dispose();
        }
    }
}
