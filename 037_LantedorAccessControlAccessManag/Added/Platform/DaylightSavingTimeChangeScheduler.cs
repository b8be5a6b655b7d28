using System;
using System.Threading;

namespace Lantedor.TimeZone
{
    /// <summary>
    /// Tells when the local clock moves to or from daylight-saving time: once a minute it looks
    /// whether the local time is in daylight-saving time, and raises the event when that changed.
    /// It looks only while someone listens.
    /// </summary>
    public static class DaylightSavingTimeChangeScheduler
    {
        private static readonly object s_lock = new object();
        private static EventHandler<DaylightSavingTimeChangeEventArgs> s_handlers;
        private static Timer s_timer;
        private static bool s_wasDaylightSavingTime;

        public static event EventHandler<DaylightSavingTimeChangeEventArgs> DaylightSavingTimeChange
        {
            add
            {
                lock (s_lock)
                {
                    s_handlers += value;
                    if (s_timer == null)
                    {
                        s_wasDaylightSavingTime = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);
                        s_timer = new Timer(_ => Check(TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now)), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
                    }
                }
            }
            remove
            {
                lock (s_lock)
                {
                    s_handlers -= value;
                    if (s_handlers == null && s_timer != null)
                    {
                        s_timer.Dispose();
                        s_timer = null;
                    }
                }
            }
        }

        /// <summary>Raises the event when <paramref name="isDaylightSavingTime"/> differs from the last look.</summary>
        public static void Check(bool isDaylightSavingTime)
        {
            EventHandler<DaylightSavingTimeChangeEventArgs> handlers;
            lock (s_lock)
            {
                if (isDaylightSavingTime == s_wasDaylightSavingTime)
                    return;
                s_wasDaylightSavingTime = isDaylightSavingTime;
                handlers = s_handlers;
            }
            handlers?.Invoke(null, new DaylightSavingTimeChangeEventArgs());
        }
    }
}
