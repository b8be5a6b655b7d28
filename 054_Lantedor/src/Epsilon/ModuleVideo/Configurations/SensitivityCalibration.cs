/*
 * Searches for a sensitivity value between 0 and 100 by bisection, driven by counts passed to
 * Iterate. Start resets the range, pushes the midpoint through the sensitivity callback and enters
 * a two-second wait state. Each accepted count then either lowers the upper bound or, after enough
 * low counts, raises the lower bound, and the new midpoint is pushed before the wait restarts. Two
 * dispatcher timers share the static state: one marks the wait, and the other ends the run as
 * failed after 30 seconds with no accepted count. SetCallbacks should run before Start so
 * progress, value and result reach the caller.
 */
using System;
using System.Windows.Threading;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Tune the camera's motion sensitivity.
    /// </summary>
    internal static class SensitivityCalibration
    {
        #region Fields

        /// <summary>
        /// A count above BlocksLimit lowers the upper bound, while FramesWithoutMotion counts at or
        /// below it raise the lower bound; FramesToIgnore counts after each new value are skipped.
        /// </summary>
        private const int BlocksLimit = 2;
        private const int FramesToIgnore = 2;
        private const int FramesWithoutMotion = 40;
        private static Action<bool> s_completedCallback;
        private static int s_currentInput;
        /// <summary>
        /// Runs only during the wait state; Iterate reads IsEnabled to drop zero counts while it
        /// runs.
        /// </summary>
        private static DispatcherTimer s_delayTimer;
        private static int s_iteration;
        private static int s_lastOutputs;
        private static int s_lowerLimit;
        private static int s_numValidOutputs;
        private static Action<int> s_progressCallback;
        private static Action<int> s_sensitivityCallback;
        private static DispatcherTimer s_timoutTimer;
        private static int s_upperLimit;

        #endregion

        #region Properties

        /// <summary>
        /// Is sensitivity calibration is running?
        /// </summary>
        public static bool IsStarted { get; private set; } = false;

        #endregion

        #region Methods

        /// <summary>
        /// The timeout timer is first created here, so a nonzero count that arrives before this
        /// tick starts no timeout.
        /// </summary>
        private static void OnDelayTimerTick(object sender, EventArgs e)
        {
            // Create normal timer for timout.
            if (s_timoutTimer == null)
            {
                s_timoutTimer = new DispatcherTimer();
                s_timoutTimer.Tick += OnTimeoutTimerTick;
                StartTimeoutTimer();
            }
            // Wait state is over, stop the delay timer.
            StopDelayTimer();
            // Just in case if it did not start earlier.
            if (!s_timoutTimer.IsEnabled)
            {
                StartTimeoutTimer();
            }
        }

        /// <summary>
        /// Fires only when 30 seconds pass without a restart from Iterate, and reports failure.
        /// </summary>
        private static void OnTimeoutTimerTick(object sender, EventArgs e)
        {
            Completed(false);
        }

        /// <summary>
        /// Iterate the sensitivity calibration.
        /// </summary>
        /// <param name="num"></param>
        internal static void Iterate(int num)
        {
            // Ignore invalid results in the wait state.
            if (!IsStarted || ((num == 0) && s_delayTimer.IsEnabled))
            {
                return;
            }

            // Wait state is over, stop the delay timer.
            StopDelayTimer();

            // The counter is reset by UpdateSensitivity, so the skip applies again after every new
            // value.
            if (++s_numValidOutputs <= FramesToIgnore)
            {
                // Ignore first frames.
                StartTimeoutTimer();
                return;
            }

            // Progress counts frames across iterations at 40 per iteration, e.g. iteration 2 with
            // 10 frames gives 90 of 280, which is 32 percent.
            UpdateProgress(s_numValidOutputs + (s_iteration * FramesWithoutMotion));

            var doProcess = false;

            s_lastOutputs = num;
            // Too many blocks at this value, so it becomes the new ceiling; e.g. from 0/50/100 the
            // next value is 25.
            if (s_lastOutputs > BlocksLimit)
            {
                s_upperLimit = s_currentInput;
                s_currentInput = (s_lowerLimit + s_upperLimit) / 2;
                doProcess = true;
            }
            else if (s_numValidOutputs >= FramesWithoutMotion)
            {
                // A full run of low counts means this value is accepted, so the search moves
                // upward, e.g. from 0/50/100 to 75.
                s_lowerLimit = s_currentInput;
                s_currentInput = (s_lowerLimit + s_upperLimit) / 2;
                doProcess = true;
            }

            if (doProcess)
            {
                s_iteration++;
                UpdateSensitivity();
                // Wait state.
                StartDelayTimer();
            }

            // Integer division makes the midpoint reach a bound once the range is one wide, e.g.
            // 49 and 50 give 49, which ends the search.
            if ((s_currentInput == s_lowerLimit) || (s_currentInput == s_upperLimit))
            {
                // 7 × 40 equals the 280 divisor in UpdateProgress, so completion always reports
                // 100 percent.
                UpdateProgress(FramesWithoutMotion * 7);
                Completed(true);
            }
            else
            {
                StartTimeoutTimer();
            }
        }

        internal static void SetCallbacks(Action<int> progressCallback, Action<int> sensitivityCallback, Action<bool> completedCallback)
        {
            s_progressCallback = progressCallback;
            s_sensitivityCallback = sensitivityCallback;
            s_completedCallback = completedCallback;
        }

        internal static void Start()
        {
            IsStarted = true;

            // Tunning range.
            s_lowerLimit = 0;
            s_currentInput = 50;
            s_upperLimit = 100;

            s_iteration = 0;
            UpdateSensitivity();
            UpdateProgress(s_numValidOutputs + (s_iteration * FramesWithoutMotion));

            // Create fast timer for wait state.
            if (s_delayTimer == null)
            {
                s_delayTimer = new DispatcherTimer();
                s_delayTimer.Tick += OnDelayTimerTick;
            }

            // In the wait state, until new valid results arrives.
            StartDelayTimer();
        }

        /// <summary>
        /// Unlike Completed, stops without invoking the completion callback.
        /// </summary>
        internal static void Stop()
        {
            IsStarted = false;
            StopDelayTimer();
            StopTimeoutTimer();
        }

        private static void Completed(bool success)
        {
            IsStarted = false;
            StopDelayTimer();
            StopTimeoutTimer();

            s_completedCallback?.Invoke(success);
        }

        private static void StartDelayTimer()
        {
            if (s_delayTimer != null)
            {
                s_delayTimer.Stop();
                s_delayTimer.Interval = TimeSpan.FromSeconds(2);
                s_delayTimer.Start();
            }
        }

        private static void StartTimeoutTimer()
        {
            if (s_timoutTimer != null)
            {
                s_timoutTimer.Stop();
                s_timoutTimer.Interval = TimeSpan.FromSeconds(30);
                s_timoutTimer.Start();
            }
        }

        private static void StopDelayTimer()
        {
            s_delayTimer?.Stop();
        }

        private static void StopTimeoutTimer()
        {
            s_timoutTimer?.Stop();
        }

        private static void UpdateProgress(int value)
        {
            if (s_progressCallback != null)
            {
                // 280 is seven iterations of 40 frames.
                var percentage = (int)(value / 280.0 * 100);
                s_progressCallback(percentage);
            }
        }

        /// <summary>
        /// Clearing the counters makes the next counts judge only the new value.
        /// </summary>
        private static void UpdateSensitivity()
        {
            s_lastOutputs = 0;
            s_numValidOutputs = 0;

            s_sensitivityCallback?.Invoke(s_currentInput);
        }

        #endregion
    }
}
