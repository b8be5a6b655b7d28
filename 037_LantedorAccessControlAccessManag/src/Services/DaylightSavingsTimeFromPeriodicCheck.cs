/*
 * Polls the local clock once a minute on a background task and raises Changed whenever the
 * daylight-saving flag differs from the last value signaled. Dispose only sets a stop flag, so the
 * loop exits after its current delay.
 */
using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager.Services
{
    public class DaylightSavingsTimeFromPeriodicCheck : IDaylightSavingsTime, IDisposable
    {
        public event System.Action Changed;
        private volatile bool m_stopped = false;

        public DaylightSavingsTimeFromPeriodicCheck()
        {
            Task.Run(() => Worker());
            this.Changed += () => { }; // Set an event handler to avoid null ref exception.
        }

        public void Dispose()
        {
            m_stopped = true;
        }

        private async Task Worker()
        {
            // Seeded with the current state, so startup raises nothing and only later transitions
            // do.
            bool signaledDst = DateTime.Now.IsDaylightSavingTime();
            while (!m_stopped)
            {
                DateTime now = DateTime.Now;
                bool currentStatus = now.IsDaylightSavingTime();
                if (signaledDst != currentStatus)
                {
                    Changed();
                    signaledDst = currentStatus;
                }
                // For example, at 2:00:45 the delay is 15 seconds, so the next check falls at
                // 2:01:00.
                await Task.Delay(TimeSpan.FromSeconds(60 - now.Second)); // Fire exactly every minute (2:00, 2:01, 2:02, etc.)
            }
        }
    }
}
