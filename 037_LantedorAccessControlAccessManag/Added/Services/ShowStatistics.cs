/*
 * Counts the measurements an observable source delivers, keyed by each one's runtime type, in a
 * concurrent dictionary so Count can read while the stream adds. Dispose ends the subscription
 * that Subscribe made.
 */
using System;
using System.Collections.Concurrent;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Counts the measurements of each kind, for the role's diagnostics.</summary>
    internal class ShowStatistics : IMeasurementConsumerService, IDisposable
    {
        private readonly ConcurrentDictionary<Type, long> m_counts = new ConcurrentDictionary<Type, long>();
        private IDisposable m_subscription;

        public void Subscribe(IObservable<IMeasurement> source)
        {
            m_subscription = source.Subscribe(m => m_counts.AddOrUpdate(m.GetType(), 1, (t, n) => n + 1));
        }

        public long Count(Type measurementType)
        {
            // Only exact runtime types are counted, so a base type or a type never seen gives 0.
            return m_counts.TryGetValue(measurementType, out var n) ? n : 0;
        }

        public void Dispose()
        {
            m_subscription?.Dispose();
        }
    }
}
