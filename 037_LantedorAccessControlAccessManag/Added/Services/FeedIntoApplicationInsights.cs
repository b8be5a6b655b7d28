// A plain stand-in for the role's feed of measurements into an outside telemetry service, which
// is not here: it takes the measurements and sends none.
using System;
using Lantedor.AccessControl.Utils;

namespace Lantedor.AccessControl.AccessManager.Services
{
    internal class FeedIntoApplicationInsights : IMeasurementConsumerService, IDisposable
    {
        private IDisposable m_subscription;

        public void Subscribe(IObservable<IMeasurement> source)
        {
            m_subscription = source.Subscribe(m => { });
        }

        public void Dispose()
        {
            m_subscription?.Dispose();
        }
    }
}
