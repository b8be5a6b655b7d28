/*
 * Sums the counts passed to Raise over fixed time windows and publishes each window's total on
 * Rate.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Lantedor.AccessControl.Utils
{
    public class RateComputer
    {
        private readonly IObservable<int> m_observable;
        private readonly TimeSpan m_rateInterval;
        private readonly IObservable<int> m_pokedObservable;
        private Action<int> m_poked;

        public RateComputer(TimeSpan rateInterval)
        {
            m_pokedObservable = Observable
                .FromEvent<int>(
                    handler => m_poked += handler,
                    handler => m_poked -= handler);

            // Each subscriber gets its own event hookup and timer, and windows with no Raise calls
            // emit 0. Example: Raise(3) and Raise(4) in one window yield 7.
            m_observable = m_pokedObservable
                .Buffer(rateInterval)
                .Select(r => r.Sum());
            m_rateInterval = rateInterval;
        }

        public IObservable<int> Rate
        {
            get
            {
                return m_observable;
            }
        }

        public void Raise(int n)
        {
            // Counts raised while nothing is subscribed to Rate are dropped.
            m_poked?.Invoke(n);
        }
    }
}
