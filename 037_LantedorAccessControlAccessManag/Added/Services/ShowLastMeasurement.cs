using System;
using System.Collections.Concurrent;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Keeps the last measurement of each kind, for the role's diagnostics.</summary>
    internal class ShowLastMeasurement : IMeasurementConsumerService, IDisposable
    {
        private readonly ConcurrentDictionary<Type, IMeasurement> m_last = new ConcurrentDictionary<Type, IMeasurement>();
        private IDisposable m_subscription;

        public void Subscribe(IObservable<IMeasurement> source)
        {
            m_subscription = source.Subscribe(m => m_last[m.GetType()] = m);
        }

        /// <summary>The last measurement of the kind; null when none came.</summary>
        public IMeasurement Last(Type measurementType)
        {
            return m_last.TryGetValue(measurementType, out var m) ? m : null;
        }

        public void Dispose()
        {
            m_subscription?.Dispose();
        }
    }
}
