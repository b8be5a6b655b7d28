using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Timer = System.Timers.Timer;
using TimersElapsedEventArgs = System.Timers.ElapsedEventArgs;
using TimersElapsedEventHandler = System.Timers.ElapsedEventHandler;

using UnitDriverBase;

namespace SunapiCommon
{
    /// <summary>
    /// Represents a manager that monitors events
    /// </summary>
    public class SunapiEventManager : IDisposable
    {
        /// <summary>
        /// A timer to check if a stream has timed-out. The timer will tick at a constant interval and
        /// will cause a comparison evaluation on all clients that have registered events.
        /// </summary>
        private readonly Timer m_timer;

        /// <summary>
        /// A dictionary of clients that are registered for sending events
        /// </summary>
        private readonly Dictionary<Guid, SunapiEventClient> m_events;

        /// <summary>
        /// A dictionary of last event and server time
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DateTime> m_lastEvent;

        /// <summary>
        /// The callbacks to use to send back events and errors
        /// </summary>
        private readonly IUnitDriverCallbacks m_callbacks;

        /// <summary>
        /// The name of the driver - used for the traces
        /// </summary>
        private readonly string m_driverName;

        /// <summary>
        /// The maximum interval time in milliseconds
        /// </summary>
        private const int MaxIntervalTime = 60000;

        /// <summary>
        /// The minimum interval time in milliseconds
        /// </summary>
        private const int MinIntervalTime = 1000;

        /// <summary>
        /// Grace delay in second
        /// </summary>
        private readonly int m_graceDelay;

        /// <summary>
        /// The disposed flag
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Initializes a new instance of the SunapiEventManager class
        /// </summary>
        /// <param name="callbacks">A reference to the callbacks</param>
        /// <param name="driverName">The name of the driver - used for traces</param>
        /// <param name="interval">The timer interval in milliseconds</param>
        /// <param name="graceDelay">Grace delay in seconds</param>
        public SunapiEventManager(IUnitDriverCallbacks callbacks, string driverName, int interval, int graceDelay)
        {
            m_callbacks = callbacks;
            m_driverName = driverName;
            m_graceDelay = graceDelay;
            m_events = new Dictionary<Guid, SunapiEventClient>();
            m_lastEvent = new ConcurrentDictionary<Guid, DateTime>();

            m_timer = new Timer
            {
                AutoReset = true,
                // Make sure the timer is within allowed bounds
                Interval = Math.Max(MinIntervalTime, Math.Min(interval, MaxIntervalTime))
            };
            m_timer.Elapsed += TimerOnElapsed;
            m_timer.Start();
        }

        /// <summary>
        /// Method to dispose
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                if (m_timer != null)
                {
                    m_timer.Elapsed -= TimerOnElapsed;
                    m_timer.Stop();
                    m_timer.Dispose();
                }

                lock (m_events)
                {
                    // Takes a copy of the keys because DisposeClient removes entries while the
                    // loop runs; the lock is re-entrant, so the nested lock in DisposeClient does
                    // not block.
                    foreach (var guid in m_events.Keys.ToList())
                    {
                        DisposeClient(guid);
                    }
                    m_events.Clear();
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Method called when the timer elapses
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="elapsedEventArgs">The event as some information about the elapse timer</param>
        private void TimerOnElapsed(object sender, TimersElapsedEventArgs elapsedEventArgs)
        {
            DateTime referenceTime = DateTime.UtcNow;
            // A stream is dead once the current time passes its last reported expiry plus the
            // grace delay; for example, an expiry of 12:00:10 with a 5 s grace is dead after
            // 12:00:15.
            var deadStreams = m_lastEvent.Select(pair => new { pair, expiryTime = pair.Value.AddSeconds(m_graceDelay) })
                        .Where(a => referenceTime > a.expiryTime)
                        .Select(a => new { a.pair.Key, a.expiryTime }).ToList();

            if (deadStreams.Any())
            {
                lock (m_events)
                {
                    foreach (var deadStream in deadStreams)
                    {
                        DebugTrace.Info(m_driverName, deadStream.Key,
                                        $"Event stream expired at {deadStream.expiryTime:yyyy MMM dd - HH:mm:ss.ffff}. Reference time: {referenceTime:yyyy MMM dd - HH:mm:ss.ffff}");
                        // Restarting does not remove the stale expiry, so this entry stays dead,
                        // and the stream is restarted again on every tick, until the new stream
                        // reports a fresh expiry. Remove clears both maps, while Create only
                        // replaces the client.
                        m_events[deadStream.Key].RestartEventStream(null);
                    }
                }
            }
        }   

        /// <summary>
        /// Updates the expiry time of the stream
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The event's arguments</param>
        private void UpdateExpiryTime(object sender, SunapiEventArgs e)
        {
            // Events with a default expiry, such as error and trigger events, are ignored here, so
            // only expiry updates move the deadline.
            if (e == null || e.Guid == Guid.Empty || e.ExpiryTime == default(DateTime))
            {
                return;
            }

            m_lastEvent[e.Guid] = e.ExpiryTime;
        }

        /// <summary>
        /// Method to call the event caller callback to send back events to the main controller
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The event arguments</param>
        private void ClientEventTriggered(object sender, SunapiEventArgs e)
        {
            if (m_callbacks != null && e != null && e.Event != null)
            {
                m_callbacks.SendBackEvent(e.Guid, e.Event);
            }
        }

        /// <summary>
        /// Method to call when a exception occurs and the client's Error event is triggered
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="e">The event arguments</param>
        private void ClientOnError(object sender, SunapiEventArgs e)
        {
            if (e == null || e.Guid == Guid.Empty || e.Exception == null)
            {
                return;
            }

            DebugTrace.Error(m_driverName, e.Guid, $"SunapiEventManager::ClientOnError: Exception occurred on client {e.Guid}. Restarting stream. Details: {e.Exception.Message}\r\n{e.Exception.StackTrace}");

            lock (m_events)
            {
                SunapiEventClient client;
                if (m_events.TryGetValue(e.Guid, out client))
                {
                    // The client decides whether the error belongs to its current connection;
                    // stale errors leave the stream running.
                    client.RestartEventStream(e.Exception);
                }
            }
        }

        /// <summary>
        /// Method to create an event client
        /// </summary>
        /// <param name="unitInfo">The connection parameters of the unit</param>
        /// <param name="frequency">The frequency of the events</param>
        /// <returns>The event client</returns>
        public SunapiEventClient Create(SunapiUnitInfo unitInfo, int frequency)
        {
            var client = new SunapiEventClient(unitInfo, frequency);
            client.ExpiryTimeUpdated += UpdateExpiryTime; 
            client.Error += ClientOnError;
            client.EventTriggered += ClientEventTriggered;
            
            lock (m_events)
            {
                // Creating a client for the same unit again disposes the previous one first, so
                // Add never throws on a duplicate key.
                DisposeClient(unitInfo.Guid);
                m_events.Add(unitInfo.Guid, client);
            }
            return client;
        }

        /// <summary>
        /// Method to remove an event
        /// </summary>
        /// <param name="unitGuid">The unit guid</param>
        public void Remove(Guid unitGuid)
        {
            lock (m_events)
            {
                DisposeClient(unitGuid);
            }
            DateTime lastUpdateTime;
            // Dropping the expiry entry stops the timer from trying to restart a removed unit; if
            // it stayed, the lookup in the timer would fail.
            m_lastEvent.TryRemove(unitGuid, out lastUpdateTime);
        }

        /// <summary>
        /// Method to dispose a client
        /// </summary>
        /// <param name="guid">The unit guid</param>
        private void DisposeClient(Guid guid)
        {
            lock (m_events)
            {
                SunapiEventClient client;
                if (m_events.TryGetValue(guid, out client))
                {
                    client.ExpiryTimeUpdated -= UpdateExpiryTime;
                    client.Error -= ClientOnError;
                    client.EventTriggered -= ClientEventTriggered;
                    // StopEventStream is followed by Dispose, which calls it again; the second
                    // call finds both the client and the stream already null.
                    client.StopEventStream();
                    client.Dispose();
                    m_events.Remove(guid);
                }
            }
        }
    }
}
