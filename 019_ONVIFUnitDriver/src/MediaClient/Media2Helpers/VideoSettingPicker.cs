/*
 * Narrows the encoder options of one encoding through successive picks of bitrate, framerate, GOV
 * length, quality and resolution. When an option matches the desired value, the matches replace
 * the current options, so each later pick sees only options that fit earlier ones and call order
 * matters. Without a match, the value is clipped against the merged options and filtered once
 * more.
 */
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    internal class VideoSettingPicker
    {
        IEnumerable<VideoEncoder2ConfigurationOptions> m_options;
        /// <summary>
        /// Set once at construction; narrowing m_options in later picks does not change it.
        /// </summary>
        public bool CanPick { get; private set; }
        public VideoSettingPicker(List<VideoEncoder2ConfigurationOptions> options, string encoding)
        {
            m_options = options.Where(o => o.Encoding == encoding);
            if (m_options.Any())
                CanPick = true;
            else
                CanPick = false;
        }
        public bool PickBitrate(int desired, ref int picked)
        {
            // The filter and the clip share the captured desired, so after the clip reassigns it,
            // the retry in Pick tests the clipped value: with a merged range of 500..8000, desired
            // 10000 becomes 8000.
            Func<IEnumerable<VideoEncoder2ConfigurationOptions>> filter = () => m_options.Where(o => o.BitrateRange.Min <= desired && o.BitrateRange.Max >= desired);
            Clip<int> clip = () =>
            {
                var merged = OnvifObjectHelpers.Merge(m_options);
                desired = Math.Min(desired, merged.BitrateRange.Max);
                desired = Math.Max(desired, merged.BitrateRange.Min);
                return desired;
            };
            return Pick(desired, ref picked, filter, clip);
        }

        public bool PickFramerate(float desired, ref float picked)
        {
            // Rates must equal desired exactly, and clipping only bounds it to the merged minimum
            // and maximum: with rates {5, 15, 30}, 60 becomes 30 and matches, but 10 stays 10 and
            // fails.
            Func<IEnumerable<VideoEncoder2ConfigurationOptions>> filter = () => m_options.Where(o => o.FrameRatesSupported.Any(f => f == desired));
            Clip<float> clip = () =>
            {
                var merged = OnvifObjectHelpers.Merge(m_options);
                desired = Math.Min(desired, merged.FrameRatesSupported.Max());
                desired = Math.Max(desired, merged.FrameRatesSupported.Min());
                return desired;
            };
            return Pick(desired, ref picked, filter, clip);
        }

        public bool PickGovLength(int desired, ref int picked)
        {
            // Index 0 is taken as the lower bound and index 1 as the upper bound; options without
            // at least two entries never match.
            Func<IEnumerable<VideoEncoder2ConfigurationOptions>> filter = () => m_options.Where(o => o.GovLengthRange != null && o.GovLengthRange.Length > 1 && o.GovLengthRange[0] <= desired && o.GovLengthRange[1] >= desired);
            Clip<int> clip = () =>
            {
                var merged = OnvifObjectHelpers.Merge(m_options);
                // Without a usable merged range, desired is returned unchanged, so the retry
                // repeats the first test.
                if (merged?.GovLengthRange?.Length > 1)
                {
                    desired = Math.Min(desired, merged.GovLengthRange[1]);
                    desired = Math.Max(desired, merged.GovLengthRange[0]);
                }
                return desired;
            };
            return Pick(desired, ref picked, filter, clip);
        }

        public bool PickQuality(float desired, ref float picked)
        {
            Func<IEnumerable<VideoEncoder2ConfigurationOptions>> filter = () => m_options.Where(o => o.QualityRange.Min <= desired && o.QualityRange.Max >= desired);
            Clip<float> clip = () =>
            {
                var merged = OnvifObjectHelpers.Merge(m_options);
                desired = Math.Min(desired, merged.QualityRange.Max);
                desired = Math.Max(desired, merged.QualityRange.Min);
                return desired;
            };
            return Pick(desired, ref picked, filter, clip);
        }

        public bool PickResolution(Tuple<int, int> desired, ref Tuple<int, int> picked)
        {
            Func<IEnumerable<VideoEncoder2ConfigurationOptions>> filter = () => m_options.Where(o => o.ResolutionsAvailable.Any(r => r.Width == desired.Item1 && r.Height == desired.Item2));
            Clip<Tuple<int, int>> clip = () =>
            {
                // Resolutions that share a pixel count, e.g. 640x480 and 480x640, keep the first
                // one listed.
                var allRatios = OnvifObjectHelpers.Merge(m_options).ResolutionsAvailable.GroupBy(r => (long)r.Width * r.Height).ToDictionary(g => g.Key, g => new Tuple<int, int>(g.First().Width, g.First().Height));
                // With keys in ascending order the distance falls and then rises, so the loop
                // stops at the first key that does not improve: desired 1000x700 (700000) against
                // 307200, 921600 and 2073600 gives 392800, 221600, then 1373600, selecting the
                // 921600 entry.
                var keys = allRatios.Keys.ToList();
                keys.Sort();
                var value = (long)desired.Item1 * desired.Item2;
                var bestValue = long.MaxValue;
                foreach (var ratio in keys)
                {
                    // An equal distance also breaks, so a tie keeps the smaller pixel count; the
                    // long products avoid int overflow.
                    if (Math.Abs(value - ratio) >= bestValue)
                        break;
                    bestValue = Math.Abs(value - ratio);
                    desired = allRatios[ratio];
                }
                return desired;
            };
            return Pick(desired, ref picked, filter, clip);
        }

        delegate T Clip<T>();
        /// <summary>
        /// On a match, the filtered options replace m_options and picked is set. Otherwise the clip
        /// runs once and Pick recurses without a clip, so there is at most one retry. On failure,
        /// picked and m_options stay as they were.
        /// </summary>
        private bool Pick<T>(T desired, ref T picked, Func<IEnumerable<VideoEncoder2ConfigurationOptions>> filter, Clip<T> clip = null)
        {
            bool found = false;
            IEnumerable<VideoEncoder2ConfigurationOptions> filteredResults = filter();
            if (filteredResults != null && filteredResults.Any())
            {
                m_options = filteredResults;
                picked = desired;
                found = true;
            }
            else if (clip != null)
            {
                desired = clip();
                found = Pick(desired, ref picked, filter) ;
            }
            return found;
        }
    }
}
