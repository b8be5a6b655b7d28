/*
 * Holds one integer score per quality for a single configuration token, read and written through
 * an indexer keyed by quality.
 */
using System.Collections.Generic;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    internal class Score
    {
        private Dictionary<Qualities, int> m_scoreByQuality = new Dictionary<Qualities, int>();

        /// <summary>
        /// Seeding these keys with zero lets the indexer read them before any write; reading a key
        /// not added here throws KeyNotFoundException, while setting one adds it.
        /// </summary>
        public Score()
        {
            m_scoreByQuality[Qualities.Flexible] = 0;
            m_scoreByQuality[Qualities.HEVC] = 0;
            m_scoreByQuality[Qualities.H264] = 0;
            m_scoreByQuality[Qualities.MJPEG] = 0;
            m_scoreByQuality[Qualities.HighResolution] = 0;
            m_scoreByQuality[Qualities.LowResolution] = 0;
            m_scoreByQuality[Qualities.HighFramerate] = 0;
            m_scoreByQuality[Qualities.LowFramerate] = 0;
            m_scoreByQuality[Qualities.MPEG4] = 0;
        }

        public int this[Qualities quality]
        {
            get { return m_scoreByQuality[quality]; }
            set { m_scoreByQuality[quality] = value; }
        }
        public string Token { get; set; } = "";

    }
}
