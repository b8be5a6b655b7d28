/*
 * Issues random session tokens and records when each was last used, so that the upload service
 * accepts only recently active sessions. AddConnection stores a token with the current UTC time,
 * KeepAlive refreshes that time, and IsConnectionActive accepts a token used within its lifetime.
 * A once-a-minute timer removes stale tokens and turns itself off when none remain, and
 * AddConnection turns it back on. The three public token methods and the timer callback, which
 * runs on a pool thread, all take the same lock.
 */
using System;
using System.Collections.Concurrent;
using System.Timers;

namespace BCamUnitDriver.BCamServer
{
    internal class BCamConnectionsManager : IDisposable
    {
        /// <summary>
        /// Set to three minutes: a token stays active while its last-use time plus this span is
        /// later than now.
        /// </summary>
        private readonly TimeSpan m_tokenLifetime;
        private readonly int m_timerInterval = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

        private readonly BCamTokenGenerator m_tokenGenerator;
        private ConcurrentDictionary<string, DateTime> m_tokensDictionary = new ConcurrentDictionary<string, DateTime>();
        private readonly object m_lock = new object();

        /// <summary>
        /// While enabled, it raises CleanTokens every m_timerInterval milliseconds (60000); it
        /// starts disabled.
        /// </summary>
        private Timer m_cleaningTimer;

        public string TransferURL { get; set; }

        public BCamConnectionsManager()
        {
            m_tokenLifetime = TimeSpan.FromMinutes(3);
            m_tokenGenerator = new BCamTokenGenerator(30);
            m_cleaningTimer = new Timer(m_timerInterval);
            m_cleaningTimer.Elapsed += CleanTokens;
        }

        public string AddConnection()
        {
            var token = String.Empty;

            lock (m_lock)
            {
                if (!m_cleaningTimer.Enabled)
                {
                    m_cleaningTimer.Enabled = true;
                }

                var success = false;
                //Just in case we have 3 and more error in a row, we want to return instead of staying in this while
                for (var iTry = 3; !success && iTry > 0; iTry--)
                {
                    token = m_tokenGenerator.GenerateToken();
                    // TryAdd fails only when the new token already exists, so each retry draws a
                    // fresh token; after three collisions the caller gets an empty string.
                    success = m_tokensDictionary.TryAdd(token, DateTime.UtcNow);
                }
                if (!success)
                {
                    token = String.Empty;
                }
            }

            return token;
        }

        public bool IsConnectionActive(string token)
        {
            var isActive = false;

            lock (m_lock)
            {
                DateTime timeStamp;
                var now = DateTime.UtcNow;
                // A token counts as active only if it is present and not past its lifetime, so an
                // expired token the timer has not yet removed still reads as inactive; a null
                // token makes TryGetValue throw.
                if (m_tokensDictionary.TryGetValue(token, out timeStamp) && timeStamp + m_tokenLifetime > now)
                {
                    isActive = true;
                }
            }

            return isActive;
        }

        public void KeepAlive(string token)
        {
            //new token time is greater, process
            lock (m_lock)
            {
                var now = DateTime.UtcNow;
                DateTime timeStamp;
                // Only tokens still present are refreshed, so a token removed by CleanTokens stays
                // gone; one past its lifetime but not yet removed gets a new timestamp.
                if (m_tokensDictionary.TryGetValue(token, out timeStamp))
                {
                    m_tokensDictionary.AddOrUpdate(token, now, (oldToken, oldValue) => now);
                }
            }
        }

        private void CleanTokens(object source, ElapsedEventArgs e)
        {
            lock (m_lock)
            {
                foreach (var token in m_tokensDictionary)
                {
                    // ConcurrentDictionary allows removal while it is being enumerated. A token
                    // last used at time T is removed by the first tick later than T plus three
                    // minutes.
                    if (token.Value + m_tokenLifetime < DateTime.UtcNow)
                    {
                        DateTime lockedToken;
                        m_tokensDictionary.TryRemove(token.Key, out lockedToken);
                    }
                }
                if (m_tokensDictionary.Count == 0)
                {
                    m_cleaningTimer.Enabled = false;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool m_isDisposed;
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (null != m_tokenGenerator)
                    {
                        m_tokenGenerator.Dispose();
                    }
                }
            }

            m_isDisposed = true; //Prevents multiple disposing
        }

        ~BCamConnectionsManager()
        {
            Dispose(false);
        }
    }
}
