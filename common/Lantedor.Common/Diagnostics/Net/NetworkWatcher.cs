// Written from its callers in 054 (the hardware information views): the traffic of the machine's network cards,
// measured every interval while someone listens; the busiest card (its traffic over its speed) is reported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Lantedor.Diagnostics.Net
{
    /// <summary>
    /// Each tick compares every card's byte counters with the previous sample, turns the difference
    /// into per-second rates and raises the event once with the card whose usage is highest. The
    /// first subscription takes a sample at once, and the timer's first tick comes a full Interval
    /// later, because a rate needs two samples.
    /// </summary>
    public sealed class NetworkWatcher
    {
        public static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);
        private readonly object m_lock = new object();
        /// <summary>
        /// Per card id: the last BytesSent at index 0 and BytesReceived at index 1. Every Sample
        /// replaces the whole map.
        /// </summary>
        private readonly Dictionary<string, long[]> m_lastBytes = new Dictionary<string, long[]>();
        private EventHandler<NetworkWatcherEventArgs> m_networkUsageCheck;
        private Timer m_timer;
        /// <summary>
        /// UTC time of the last sample, used as the base for the next tick's elapsed seconds.
        /// </summary>
        private DateTime m_lastTime;

        public static NetworkWatcher Instance { get; } = new NetworkWatcher();

        /// <summary>True when the machine has a network card that is up (other than the loopback).</summary>
        public bool IsNetworkInformationAvailable => Cards().Any();

        /// <summary>Raised with each measure; the measures run while the event has listeners.</summary>
        public event EventHandler<NetworkWatcherEventArgs> NetworkUsageCheck
        {
            add
            {
                lock (m_lock)
                {
                    m_networkUsageCheck += value;
                    if (m_timer == null && m_networkUsageCheck != null)
                    {
                        // Taken under the lock before the timer exists, so the first tick always
                        // has a baseline.
                        Sample();
                        m_timer = new Timer(OnTick, null, Interval, Interval);
                    }
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_networkUsageCheck -= value;
                    if (m_timer != null && m_networkUsageCheck == null)
                    {
                        m_timer.Dispose();
                        m_timer = null;
                    }
                }
            }
        }

        /// <summary>The card's traffic over its speed, in percent; 0 for a card that reports no speed.</summary>
        private static int ComputeUsage(long bytesPerSecond, long speedBitsPerSecond)
        {
            // Bytes become bits. For example, 12,500,000 B/s on a 1,000,000,000 b/s card gives 100
            // * 12,500,000 * 8 / 1,000,000,000 = 10 percent.
            return speedBitsPerSecond > 0 ? (int)Math.Round(100.0 * bytesPerSecond * 8 / speedBitsPerSecond) : 0;
        }

        private static IEnumerable<NetworkInterface> Cards()
        {
            // The system is queried afresh on every call, so a card that goes down or comes up is
            // dropped or added at the next call.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(card => card.OperationalStatus == OperationalStatus.Up && card.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        private void OnTick(object state)
        {
            EventHandler<NetworkWatcherEventArgs> handler;
            NetworkWatcherEventArgs busiest = null;
            lock (m_lock)
            {
                handler = m_networkUsageCheck;
                // Read before Sample resets m_lastTime, so it spans exactly the two samples.
                double seconds = (DateTime.UtcNow - m_lastTime).TotalSeconds;
                // Copied because Sample clears and refills m_lastBytes, and the rates need both
                // the old and the new counters.
                var last = new Dictionary<string, long[]>(m_lastBytes);
                Sample();
                // A zero or negative span, such as after the clock is set back, skips this tick
                // but keeps the new sample as the next baseline.
                if (seconds <= 0)
                    return;
                foreach (NetworkInterface card in Cards())
                {
                    long[] before, now;
                    // A card must appear in both samples: one that came up since the last tick is
                    // skipped until the next.
                    if (!last.TryGetValue(card.Id, out before) || !m_lastBytes.TryGetValue(card.Id, out now))
                        continue;
                    // Rates per second. For example, 2,048,000 more bytes sent over 2 seconds
                    // gives 1,024,000 B/s, which the event reports as 1000 KB.
                    long sent = (long)((now[0] - before[0]) / seconds);
                    long received = (long)((now[1] - before[1]) / seconds);
                    int usage = ComputeUsage(sent + received, card.Speed);
                    // Strictly greater, so on a tie the first card found stays. The first card
                    // always fills busiest, even at 0 percent.
                    if (busiest == null || usage > busiest.NetworkUsage)
                        busiest = new NetworkWatcherEventArgs(card.Name, (int)(sent / 1024), (int)(received / 1024), usage);
                }
            }

            // Raised outside the lock. No event is raised when no card had two samples.
            if (handler != null && busiest != null)
                handler(this, busiest);
        }

        private void Sample()
        {
            // Clearing first drops cards that are no longer up, so their old counters never reach
            // a comparison.
            m_lastBytes.Clear();
            foreach (NetworkInterface card in Cards())
            {
                IPv4InterfaceStatistics statistics = card.GetIPv4Statistics();
                m_lastBytes[card.Id] = new[] { statistics.BytesSent, statistics.BytesReceived };
            }

            m_lastTime = DateTime.UtcNow;
        }
    }
}
