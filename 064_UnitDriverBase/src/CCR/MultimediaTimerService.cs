/*
 * Drives many keyed one-shot timeouts from one shared Windows multimedia timer that ticks
 * periodically at 1 ms. EnqueueTimer stores a TimerInfo per key. Each native tick increments every
 * entry's CurrentCount, and entries that reach MaxCount are removed and their delegates are called
 * outside the lock. The native timer is started when the first entry is added and killed once the
 * dictionary empties, either in FlushClientTimer or in the tick callback. A static constructor
 * adjusts the system timer resolution through ntdll before creating the singleton Instance. All
 * dictionary and timer-state access happens under m_lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnitDriverBase.CCR
{
    /// <summary>
    /// Receives DateTime.UtcNow taken at the moment the delegate is invoked.
    /// </summary>
    public delegate void TimerTick(DateTime tickTime);

    internal class MultimediaTimerService
    {
        /// <summary>
        /// timeKillEvent returns 0 on success.
        /// </summary>
        private const int TimeKillEventNoError = 0;
        /// <summary>
        /// Used as both the delay and the resolution of the periodic timer, so one tick adds one to
        /// a CurrentCount and msCount is counted in ticks.
        /// </summary>
        private const int TimerResolutionInMs = 1;
        /// <summary>
        /// timeSetEvent returns 0 when it cannot create a timer.
        /// </summary>
        private const int TimeSetEventError = 0;
        /// <summary>
        /// One pending timeout per key; enqueueing an existing key resets that entry instead of
        /// adding a second one.
        /// </summary>
        private readonly Dictionary<int, TimerInfo> m_clientCounters;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays alive while the timer can
        /// still call it.
        /// </summary>
        private readonly TimeProc m_timeProcOneShot;
        /// <summary>
        /// Filled by timeGetDevCaps in the constructor; EnqueueTimer uses PeriodMin and PeriodMax
        /// to bound the requested delay.
        /// </summary>
        private readonly TimerCaps m_timerLimits;
        private uint m_currentTimerId;
        /// <summary>
        /// Cleared only when TimeKillEvent succeeds, so a failed kill leaves it true and the
        /// existing id is reused.
        /// </summary>
        private bool m_timerRunning;

        [DllImport("winmm.dll", EntryPoint = "timeGetDevCaps")]
        static extern uint TimeGetDevCaps(ref TimerCaps caps, uint sizeOfTimerCaps);
        [DllImport("winmm.dll", EntryPoint = "timeKillEvent")]
        static extern uint TimeKillEvent(uint id);
        [DllImport("winmm.dll", EntryPoint = "timeSetEvent")]
        static extern uint TimeSetEvent(uint delay, uint resolution, TimeProc proc, UIntPtr user, uint mode);
        [DllImport("ntdll.dll", SetLastError = true)]
        static extern int NtSetTimerResolution(uint DesiredResolution, bool SetResolution, ref uint CurrentResolution);
        [DllImport("ntdll.dll", SetLastError = true)]
        static extern int NtQueryTimerResolution(ref uint MinimumResolution, ref uint MaximumResolution, ref uint ActualResolution);

        public static MultimediaTimerService Instance { get; private set; }
        static MultimediaTimerService()
        {
            {
                uint dummy = 0;
                uint maxRes = 0, minRes = 0, actualRes = 0;
                uint desiredRes = 10000;
                NtQueryTimerResolution(ref minRes, ref maxRes, ref actualRes);
                // desiredRes is first raised to at least minRes, then capped at maxRes.
                desiredRes = Math.Min(maxRes, Math.Max(minRes, desiredRes));
                // Resolution is set only when the current value differs from maxRes; dummy
                // receives the resulting resolution and is ignored.
                if (maxRes != actualRes)
                    NtSetTimerResolution(desiredRes, true, ref dummy);

            }
            // Created after the resolution step, so the first EnqueueTimer runs with that setting
            // already applied.
            Instance = new MultimediaTimerService();
        }

        /// <summary>
        /// Cast to uint for timeSetEvent's mode argument: OneShot is 0 and Periodic is 1, matching
        /// the winmm constants.
        /// </summary>
        internal enum TimerMode
        {
            OneShot,
            Periodic
        }

        /// <summary>
        /// Its layout is two unsigned ints, like the native TIMECAPS, so Marshal.SizeOf gives the
        /// size timeGetDevCaps expects.
        /// </summary>
        public struct TimerCaps
        {
            public uint PeriodMin;
            public uint PeriodMax;
        }

        private MultimediaTimerService()
        {
            m_timeProcOneShot = TimerOneShotEventCallback;
            TimeGetDevCaps(ref m_timerLimits, (uint)Marshal.SizeOf(m_timerLimits));
            m_clientCounters = new Dictionary<int, TimerInfo>();
        }

        /// <summary>
        /// Example: with PeriodMin 1, msCount 50 fires tickDelegate on the 50th tick. A value below
        /// PeriodMin runs the delegate synchronously on the caller's thread and leaves any existing
        /// entry for that key untouched.
        /// </summary>
        public void EnqueueTimer(int key, int msCount, TimerTick tickDelegate)
        {
            // If the requested delay is too low => trigger immediatly
            if (msCount < m_timerLimits.PeriodMin)
            {
                tickDelegate(DateTime.UtcNow);
                return;
            }
            // If the requested delay is too high => set it to the timers higher limit
            if (msCount > m_timerLimits.PeriodMax)
                msCount = (int)m_timerLimits.PeriodMax;

            lock (m_lock)
            {
                if (m_clientCounters.ContainsKey(key)) //Reset timer
                {
                    // TimerInfo is a class, so changing the stored instance updates the entry in
                    // place; setting CurrentCount to 0 restarts its countdown.
                    TimerInfo info = m_clientCounters[key];
                    info.CurrentCount = 0;
                    info.MaxCount = msCount;
                    info.TickDelegate = tickDelegate;
                }
                else //New timer
                {
                    m_clientCounters.Add(key, new TimerInfo(msCount, tickDelegate));
                }

                // If it's the first client => start the timer
                if (m_clientCounters.Count == 1)
                {
                    // If an earlier kill failed, the timer is still running, so its id is reused
                    // instead of starting a second periodic timer.
                    if (!m_timerRunning)
                        m_currentTimerId = TimeSetEvent(TimerResolutionInMs, TimerResolutionInMs, m_timeProcOneShot, UIntPtr.Zero, (uint)TimerMode.Periodic);
                    // Checks the id whether it is new or kept, so a failed timeSetEvent surfaces
                    // here as an exception while the entry just added stays in the dictionary.
                    if (m_currentTimerId == TimeSetEventError)
                    {
                        throw new Exception("Could not create the Multimedia timer instance.");
                    }
                    m_timerRunning = true;
                }
            }
        }

        public void FlushClientTimer(int key)
        {
            lock (m_lock)
            {
                //When a driver call "TimerTick()" then "FlushClient()" in the same execution
                //Can lead to a KeyNotFound exception if not checked.
                if (m_clientCounters.ContainsKey(key))
                {
                    // Removing the last entry stops the native timer; a later EnqueueTimer starts
                    // a new one.
                    m_clientCounters.Remove(key);
                    // If no more clients => stop the timer
                    if (m_clientCounters.Count == 0)
                        KillTimer();
                }
            }
        }

        // The calling thread MUST have locked m_lock before calling this method..
        private void KillTimer()
        {
            // On failure m_timerRunning stays true, and EnqueueTimer then skips creating another
            // timer.
            if (TimeKillEvent(m_currentTimerId) == TimeKillEventNoError)
            {
                m_timerRunning = false;
            }
        }

        private readonly object m_lock = new object();
        
        /// <summary>
        /// Keys are collected here during enumeration and removed afterwards, because the
        /// dictionary cannot change while foreach walks it; the list is reused on every tick.
        /// </summary>
        private readonly List<int> m_toRemove = new List<int>();

        delegate void TimeProc(uint id, uint msg, UIntPtr user, UIntPtr param1, UIntPtr param2);

        /// <summary>
        /// Runs on a winmm thread once per tick and shares m_clientCounters with callers through
        /// m_lock.
        /// </summary>
        private void TimerOneShotEventCallback(uint id, uint msg, UIntPtr user, UIntPtr param1, UIntPtr param2)
        {
            List<TimerTick> callbacks;

            lock (m_lock)
            {
                if (m_clientCounters.Count == 0)
                    return;

                // A fresh list on each tick, so the delegates collected here are not shared once
                // the lock is released.
                callbacks = new List<TimerTick>();
                m_toRemove.Clear();

                foreach (var timerInfo in m_clientCounters)
                {
                    timerInfo.Value.CurrentCount++;
                    // Equality test: with MaxCount 3, ticks 1 and 2 only count up and tick 3
                    // fires; because CurrentCount starts at 0 and rises by 1, it meets MaxCount
                    // exactly once.
                    if (timerInfo.Value.MaxCount == timerInfo.Value.CurrentCount)
                    {
                        callbacks.Add(timerInfo.Value.TickDelegate);
                        m_toRemove.Add(timerInfo.Key);
                    }
                }
                foreach (var entryKey in m_toRemove)
                {
                    m_clientCounters.Remove(entryKey);
                }

                // If none remaining => stop the timer
                if (m_clientCounters.Count == 0)
                {
                    KillTimer();
                }
            }

            // call the callbacks outside a lock
            foreach (var callback in callbacks)
            {
                // Called outside m_lock, so a callback can call EnqueueTimer or FlushClientTimer
                // without other threads waiting on the lock while user code runs; each call gets
                // its own timestamp.
                callback(DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Mutable per-key countdown: CurrentCount counts ticks up toward MaxCount, and
        /// TickDelegate is called when they become equal.
        /// </summary>
        class TimerInfo
        {
            public TimerInfo(int maxCount, TimerTick tickDelegate)
            {
                MaxCount = maxCount;
                TickDelegate = tickDelegate;
                CurrentCount = 0;
            }
            public int CurrentCount
            {
                get;
                set;
            }
            public int MaxCount
            {
                get;
                set;
            }
            public TimerTick TickDelegate
            {
                get;
                set;
            }
        }
    }
}
