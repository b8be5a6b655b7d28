/*
 * Two ways of raising Changed when local daylight saving time starts or ends: one relays a static
 * scheduler event, the other polls the local clock on a background task about once a minute. Both
 * add an empty handler so Changed can be invoked without a null check.
 */
using System;
using System.Threading.Tasks;
using Lantedor.TimeZone;


namespace Lantedor.AccessControl.AccessManager
{
    public class DaylightSavingsTimeFromLantedor : IDaylightSavingsTime
    {
        public event Action Changed;

        public DaylightSavingsTimeFromLantedor()
        {
            // The static event keeps this instance referenced until Dispose unsubscribes.
            DaylightSavingTimeChangeScheduler.DaylightSavingTimeChange += OnDaylightSavingTimeChange;
            Changed += () => { }; // To avoid empty collection check in 'OnDaylightSavingTimeChange()'
        }

        public void Dispose()
        {
            DaylightSavingTimeChangeScheduler.DaylightSavingTimeChange -= OnDaylightSavingTimeChange;
        }

        private void OnDaylightSavingTimeChange(object sender, DaylightSavingTimeChangeEventArgs e)
        {
            Changed();
        }
    }

    public class DaylightSavingsTimeFromPeriodicCheck : IDaylightSavingsTime
    {
        private volatile bool m_stopped = false;

        public event Action Changed;

        public DaylightSavingsTimeFromPeriodicCheck()
        {
            Task.Run(() => Worker());
            Changed += () => { }; // To avoid empty collection check
        }

        public void Dispose()
        {
            // Worker checks this flag only at the loop top, so it may run up to a minute longer.
            m_stopped = true;
        }

        private async Task Worker()
        {
            // The status at startup is the baseline, so no event fires for it.
            bool signaledDst = DateTime.Now.IsDaylightSavingTime();

            while (!m_stopped)
            {
                var now = DateTime.Now;
                var isNowDst = now.IsDaylightSavingTime();

                if (signaledDst != isNowDst)
                {
                    Changed();
                    signaledDst = isNowDst;
                }

                // At 10:15:42 this waits 18 seconds, waking near 10:16:00.
                await Task.Delay(TimeSpan.FromSeconds(60 - now.Second));  // Wait until the beginning of next minute
            }
        }
    }
}
