/*
 * Turns a stream of CPU usage readings into video quality decisions. Readings are collected over a
 * window whose length is the configured hysterisis. Once the window has elapsed, their average is
 * compared to the configured threshold to choose between diminishing and recovering quality, and
 * the window restarts. Until then Apply returns None, and LastUsedStrategy reports the latest
 * decision as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Epsilon.ModuleVideo.QualityCalibration
{
    internal sealed class CalibrationStrategy
    {
        private readonly CalibrationConfiguration m_configuration;
        private readonly ILogger m_logger;
        private readonly List<int> m_samples;

        /// <summary>
        /// DateTime.MinValue means no window is open; the next Apply call starts one.
        /// </summary>
        private DateTime m_firstSampleCollectedTime;

        /// <summary>
        /// Changes only when a window closes, so LastUsedStrategy reads "monitoring" until the
        /// first decision is made.
        /// </summary>
        private CalibrationAction m_lastEffectiveAction;
        public string LastUsedStrategy
        {
            get
            {
                switch (m_lastEffectiveAction)
                {
                    case CalibrationAction.DiminishQuality:
                        return "degradation";
                    case CalibrationAction.RecoverQuality:
                        return "restoration";
                    default:
                        return "monitoring";
                }
            }
            set { m_lastEffectiveAction = CalibrationAction.None; }
        }


        internal CalibrationStrategy(ILogger logger, CalibrationConfiguration configuration)
        {
            m_logger = logger;
            m_configuration = configuration;
            m_firstSampleCollectedTime = DateTime.MinValue;
            m_samples = new List<int>();
        }

        internal CalibrationAction Apply(int cpuUsage)
        {
            var action = CalibrationAction.None;
            var now = DateTime.UtcNow;

            // The reading that opens a window only records the start time; it is not added to the
            // samples.
            if (m_firstSampleCollectedTime == DateTime.MinValue)
            {
                m_firstSampleCollectedTime = now;
                return action;
            }

            lock (m_samples)
            {
                m_samples.Add(cpuUsage);

                var delta = now - m_firstSampleCollectedTime;
                // Example: with a 10-second hysterisis and a threshold of 80, readings of 70, 90
                // and 95 average 85. That is at least 80, so DiminishQuality is returned; an
                // average of 79.9 would give RecoverQuality.
                if (delta >= m_configuration.Hysterisis)
                {
                    var average = m_samples.Average();

                    // Based on the calculated average, the consumption might be too high.
                    var cpuConsumptionTooHigh = average >= m_configuration.QualityCompromisedThreshold;

                    m_logger.TraceInformation("For the last {0} seconds, the average CPU consumption is {1}%. Therefore, video quality should be {2}.",
                        (int)delta.TotalSeconds,
                        (int)average,
                        cpuConsumptionTooHigh ? "degraded" : "restored");

                    // Reset internal states for starting the hysterisis window afresh.
                    ResetState();

                    action = cpuConsumptionTooHigh ? CalibrationAction.DiminishQuality : CalibrationAction.RecoverQuality;
                    m_lastEffectiveAction = action;
                }
                else
                {
                    if (m_logger.IsPerformanceEnabled)
                    {
                        // Logs the seconds left until the window closes, truncated toward zero.
                        m_logger.TracePerformance("Samples will be evaluated in {0} seconds.", (int)(m_configuration.Hysterisis - delta).TotalSeconds);
                    }
                }
            }

            return action;
        }

        /// <summary>
        /// Can also be called from outside to drop pending samples; the next Apply then starts a
        /// new window.
        /// </summary>
        internal void ResetState()
        {
            lock (m_samples)
            {
                m_firstSampleCollectedTime = DateTime.MinValue;
                m_samples.Clear();
            }
        }
    }
}
