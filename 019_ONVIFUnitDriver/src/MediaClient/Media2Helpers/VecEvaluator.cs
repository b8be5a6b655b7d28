using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers

{
    /// <summary>
    /// Ranks encoder configuration tokens so callers can take the best one for each quality in
    /// turn.
    /// </summary>
    internal class VecEvaluator
    {
        //Contains video encoder configuration options for each video encoder configuration token
        private Dictionary<string, VideoEncoder2ConfigurationOptions[]> m_options;

        //List of scores we computed thanks to EvaluateAll
        private List<Score> m_scores;

        //sorted scores the way we want it according to the quality we favor in outside function
        private Dictionary<Qualities, Queue<Score>> m_sortedScores;

        public VecEvaluator()
        {
            m_scores = new List<Score>();
            m_options = new Dictionary<string, VideoEncoder2ConfigurationOptions[]>();
            m_sortedScores = new Dictionary<Qualities, Queue<Score>>();
        }
        /// <summary>
        /// Use to add options to the video encoder configuration tokens. Call this for every video encoder configuration your device allows
        /// </summary>
        /// <param name="vecToken">Video encoder configuration token</param>
        /// <param name="vecos">Video Encoder 2 Configuration options for this video encoder configuration</param>
        public void Add(string vecToken, VideoEncoder2ConfigurationOptions[] vecos)
        {
            m_options[vecToken] = vecos;
        }

        /// <summary>
        /// Return the list of video encoder configuration tokens, taking the best one for each quality in turn.
        /// Use this function once after calling all Add()
        /// </summary>
        /// <param name="quantity">How many video encoder configuration tokens you want returned. By default, all tokens are sorted and returned</param>
        public List<string> GetSortedVideoEncoderConfigurations(int quantity = int.MaxValue)
        {
            List<string> sortedVecTokens = new List<string>();
            EvaluateAll();
            // Caps the request at the number of scored configurations, otherwise the loop below
            // could never reach zero.
            quantity = Math.Min(m_scores.Count(), quantity);
            // Cycles through every quality in enum order and takes the best unused token for each,
            // so results alternate between qualities instead of favouring one.
            Queue<Qualities> qualities = new Queue<Qualities>(Enum.GetValues(typeof(Qualities)) as Qualities[]);
            while (quantity > 0)
            {
                Qualities q = qualities.Dequeue();
                string nextSortedVecToken = GetBestVideoEncoderConfiguration(q);
                // A token already taken for another quality is skipped and does not count toward
                // the quantity.
                if (nextSortedVecToken != null && !sortedVecTokens.Contains(nextSortedVecToken))
                {
                    sortedVecTokens.Add(nextSortedVecToken);
                    quantity--;
                }
                // Refills the quality queue once empty; this ends because every token appears in
                // the Flexible and resolution queues.
                if (qualities.Count() <= 0)
                    qualities = new Queue<Qualities>(Enum.GetValues(typeof(Qualities)) as Qualities[]);
            }
            return sortedVecTokens;
        }

        /// <summary>
        /// Builds one Score per added token. Calling it again appends duplicate scores, so
        /// GetSortedVideoEncoderConfigurations is meant to run once.
        /// </summary>
        private void EvaluateAll()
        {
            foreach (var vec in m_options)
            {
                Score score = new Score() { Token = vec.Key };
                //Used to know how many different encoding is supported
                Dictionary<Qualities, HashSet<VideoResolution2>> qualitySupported = new Dictionary<Qualities, HashSet<VideoResolution2>>();
                Dictionary<Qualities, HashSet<float>> qualityFPSSupported = new Dictionary<Qualities, HashSet<float>>();
                bool firstOptions = true;

                //Compute quality
                foreach (VideoEncoder2ConfigurationOptions vecos in vec.Value)
                {
                    if (GetQualityFromEncoding(vecos.Encoding, out Qualities qual))
                    {
                        // Marks the codec as supported; codec scores are only 0 or 1 and are used
                        // as a filter.
                        score[qual] = 1;
                        score[Qualities.HighResolution] = GetBestResolution(score[Qualities.HighResolution], vecos.ResolutionsAvailable, true);
                        score[Qualities.LowResolution] = GetBestResolution(firstOptions ? int.MaxValue : score[Qualities.LowResolution], vecos.ResolutionsAvailable, false);
                        score[Qualities.HighFramerate] = GetBestFramerate(score[Qualities.HighFramerate], vecos.FrameRatesSupported, true);
                        // Low scores are seeded from their own previous value, starting at the
                        // largest int for the first option set.
                        score[Qualities.LowFramerate] = GetBestFramerate(firstOptions ? int.MaxValue : score[Qualities.LowFramerate], vecos.FrameRatesSupported, false);
                        firstOptions = false;

                        //For multi codec compatibility, we stock the codec support HashSet
                        if (!qualitySupported.ContainsKey(qual))
                            qualitySupported[qual] = new HashSet<VideoResolution2>();
                        foreach (var ratio in vecos.ResolutionsAvailable)
                            qualitySupported[qual].Add(ratio);
                        if (!qualityFPSSupported.ContainsKey(qual))
                            qualityFPSSupported[qual] = new HashSet<float>();
                        foreach (var fps in vecos.FrameRatesSupported)
                            qualityFPSSupported[qual].Add(fps);
                    }
                }
                //We favor codec that has more options allowed
                foreach (var key in qualitySupported.Keys)
                {
                    //Priority H264 = HEVC > MJPEG > MPEG4
                    int total = qualitySupported[key].Count() + qualityFPSSupported[key].Count();
                    switch (key)
                    {
                        case Qualities.HEVC:
                        case Qualities.H264:
                            score[Qualities.Flexible] += 3 * total;
                            break;
                        case Qualities.MJPEG:
                            score[Qualities.Flexible] += 2 * total;
                            break;
                        case Qualities.MPEG4:
                            score[Qualities.Flexible] += total;
                            break;

                    }
                }
                m_scores.Add(score);
            }
        }
        //We find the video encoder configuration token with the quality asked and cache the whole queue the first time we are looking for a quality.
        private string GetBestVideoEncoderConfiguration(Qualities quality)
        {
            if (!m_sortedScores.ContainsKey(quality))
            {
                // Codec qualities keep only configurations supporting that codec, ordered by
                // Flexible score; low qualities sort ascending and the rest descending.
                switch (quality)
                {
                    case Qualities.HEVC:
                    case Qualities.H264:
                    case Qualities.MJPEG:
                    case Qualities.MPEG4:
                        m_sortedScores[quality] = new Queue<Score>(m_scores.OrderByDescending(score => score[Qualities.Flexible]).Where(score => score[quality] > 0)); break;
                    case Qualities.LowResolution:
                    case Qualities.LowFramerate:
                        // Low scores hold the minimum value across all option sets, so
                        // the smallest values come first here.
                        m_sortedScores[quality] = new Queue<Score>(m_scores.OrderBy(score => score[quality])); break;
                    default:
                        m_sortedScores[quality] = new Queue<Score>(m_scores.OrderByDescending(score => score[quality])); break;
                }
            }
            // Each call consumes one entry, so repeated requests for a quality return the next
            // best token, then null once exhausted.
            if (m_sortedScores[quality].Count() <= 0)
                return null;
            return m_sortedScores[quality].Dequeue().Token;
        }
        private static int GetBestFramerate(int a, float[] framerates, bool maximum)
        {
            // Scales by 1000 before truncating to keep fractional rates apart, e.g. 29.97 fps
            // becomes 29970.
            Func<float, int> compute = framerate => (int)(framerate * 1000);
            return GetBestValue(a, framerates, maximum, compute);
        }

        private static int GetBestResolution(int a, VideoResolution2[] resolutions, bool maximum)
        {
            // Pixel count in thousands, e.g. 1920x1080 gives 2073.
            Func<VideoResolution2, int> compute = resolution => resolution.Height * resolution.Width / 1000;
            return GetBestValue(a, resolutions, maximum, compute);
        }
        /// <summary>
        /// Folds all values into the seed a with max or min; an empty array returns a unchanged.
        /// </summary>
        private static int GetBestValue<T>(int a, T[] values, bool maximum, Func<T, int> compute)
        {
            var actual = a;
            foreach (var val in values)
            {
                var computed = compute(val);
                actual = maximum ? Math.Max(actual, computed) : Math.Min(actual, computed);
            }
            return actual;
        }

        /// <summary>
        /// For better multi codec compatibility
        /// </summary>
        private static bool GetQualityFromEncoding(string encoding, out Qualities quality)
        {
            // Only these four encoding strings count; anything else returns false and the options
            // are ignored.
            Qualities? Qmaybe = null;
            switch (encoding)
            {
                case "H265": Qmaybe = Qualities.HEVC; break;
                case "H264": Qmaybe = Qualities.H264; break;
                case "JPEG": Qmaybe = Qualities.MJPEG; break;
                case "mpeg4-generic": Qmaybe = Qualities.MPEG4; break;
            }
            if (!Qmaybe.HasValue)
            {
                // Placeholder required by the out parameter; callers must check the return value.
                quality = Qualities.HEVC;
                return false;
            }
            quality = Qmaybe.Value;
            return true;
        }
    }
}
