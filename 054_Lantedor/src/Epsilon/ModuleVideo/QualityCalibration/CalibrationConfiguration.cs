using System;
using Lantedor.Media;

namespace Lantedor.Epsilon.ModuleVideo.QualityCalibration
{
    internal sealed class CalibrationConfiguration
    {
        public int QualityCompromisedThreshold { get; private set; }

        /// <summary>
        /// This time interval is used for calculating the hysterisis window and avoiding over consumption feedback.
        /// </summary>
        public TimeSpan Hysterisis { get; private set; }

        /// <summary>
        /// Both values are read once at construction, so later configuration changes do not apply
        /// to this instance.
        /// </summary>
        internal CalibrationConfiguration()
        {
            // The configured hysteresis value is in seconds.
            Hysterisis = TimeSpan.FromSeconds(
                MediaPlayerStaticConfiguration.Default.VideoDegradationMode.Hysterisis);
            QualityCompromisedThreshold = MediaPlayerStaticConfiguration.Default.VideoDegradationMode
                .Cputhreshold;
        }
    }
}
