/*
 * Hands out channel numbers from a pool holding 0 to maxNumberOfChannels - 1, guarded by one lock.
 * RequestChannel removes a free number, so no two callers hold the same number until
 * ReleaseChannel puts it back.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanleZa
{
    internal class ChannelsTracker
    {
        private readonly int m_maxNumberOfChannels;
        private readonly HashSet<int> m_availableChannels;
        private object m_channelsLock;

        //--------------------------------------------------------------
        public ChannelsTracker(int maxNumberOfChannels)
        {
            m_maxNumberOfChannels = maxNumberOfChannels;
            // Every channel starts free; a count of zero leaves the pool empty, so each request
            // fails.
            m_availableChannels = new HashSet<int>(Enumerable.Range(0, maxNumberOfChannels));
            m_channelsLock = new object();
        }

        //--------------------------------------------------------------
        public bool RequestChannel(out int channelNumber)
        {
            // When no channel is free, the out value stays at maxNumberOfChannels, one past the
            // highest valid number.
            channelNumber = m_maxNumberOfChannels;
            var ret = false;
            lock (m_channelsLock)
            {
                if (m_availableChannels.Any())
                {
                    channelNumber = m_availableChannels.First();
                    ret = m_availableChannels.Remove(channelNumber);
                }
            }
            return ret;
        }

        //--------------------------------------------------------------
        public void ReleaseChannel(int channelNumber)
        {
            // Numbers outside 0 to maxNumberOfChannels - 1 are ignored, so a failed request's out
            // value can be released harmlessly.
            if (channelNumber < 0 || channelNumber >= m_maxNumberOfChannels)
                return;
            lock (m_channelsLock)
            {
                // Releasing a channel that is already free changes nothing.
                if (m_availableChannels.Contains(channelNumber))
                    return;

                m_availableChannels.Add(channelNumber);
            }
        }
    }
}
