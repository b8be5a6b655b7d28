using System;
using Lantedor.Diagnostics.Performance;
using Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Class to handle <see cref="AverageTimer32PerformanceCounter"/> and <see cref="NumberOfPerformanceCounter"/>
    /// for RTSP counters (Describe/Setup/Announce/GetParameter)
    /// </summary>
    public class RtspPerformanceCounters
    {
        /// <summary>
        /// The type of counters.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// The counters of this process's own RTSP server.
            /// </summary>
            Local,

            /// <summary>
            /// MediaRouter
            /// </summary>
            MediaRouter,

            /// <summary>
            /// Redirector
            /// </summary>
            Redirector,

            /// <summary>
            /// Provider
            /// </summary>
            Provider,
        }

        #region Properties

        /// <summary>
        /// Gets or sets the number of describe requests.
        /// </summary>
        /// <value>The number of describe requests.</value>
        public NumberOfPerformanceCounter DescribeRequestCount { get; set; }

        /// <summary>
        /// Gets or sets the number of describe errors.
        /// </summary>
        /// <value>The number of describe errors.</value>
        public NumberOfPerformanceCounter DescribeRequestErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of announce requests.
        /// </summary>
        /// <value>The number of announce requests.</value>
        public NumberOfPerformanceCounter AnnounceRequestCount { get; set; }

        /// <summary>
        /// Gets or sets the number of announce errors.
        /// </summary>
        /// <value>The number of announce errors.</value>
        public NumberOfPerformanceCounter AnnounceRequestErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the average elapsed time to handle an announce request.
        /// </summary>
        public AverageTimer32PerformanceCounter AnnounceRequestElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets the average elapsed time to handle a describe request.
        /// </summary>
        public AverageTimer32PerformanceCounter DescribeRequestElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets the number of GetParameter Errors.
        /// </summary>
        /// <value>The number of GetParameter Errors.</value>
        public NumberOfPerformanceCounter GetParameterRequestErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of GetParameter requests.
        /// </summary>
        /// <value>The number of GetParameter requests.</value>
        public NumberOfPerformanceCounter GetParameterRequestCount { get; set; }

        /// <summary>
        /// Gets or sets the average elapsed time to handle a GetParameter request.
        /// </summary>
        public AverageTimer32PerformanceCounter GetParameterRequestElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets the number of setup requests.
        /// </summary>
        /// <value>The number of setup requests.</value>
        public NumberOfPerformanceCounter SetupRequestCount { get; set; }

        /// <summary>
        /// Gets or sets the number of setup requests in error.
        /// </summary>
        /// <value>The number of setup requests in error.</value>
        public NumberOfPerformanceCounter SetupRequestErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the average elapsed time taken to handle a setup request.
        /// </summary>
        public AverageTimer32PerformanceCounter SetupRequestElapsedTime { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // A single try covers every counter, so an exception from one Close or Dispose skips
            // the counters after it, and they keep their references.
            try
            {
                if (DescribeRequestCount != null)
                {
                    DescribeRequestCount.Close();
                    DescribeRequestCount.Dispose();
                    // Each reference is cleared after disposal, so calling Close again only
                    // disposes what is still held.
                    DescribeRequestCount = null;
                }

                if (DescribeRequestErrorCount != null)
                {
                    DescribeRequestErrorCount.Close();
                    DescribeRequestErrorCount.Dispose();
                    DescribeRequestErrorCount = null;
                }

                if (DescribeRequestElapsedTime != null)
                {
                    DescribeRequestElapsedTime.Close();
                    DescribeRequestElapsedTime.Dispose();
                    DescribeRequestElapsedTime = null;
                }

                if (GetParameterRequestErrorCount != null)
                {
                    GetParameterRequestErrorCount.Close();
                    GetParameterRequestErrorCount.Dispose();
                    GetParameterRequestErrorCount = null;
                }

                if (GetParameterRequestCount != null)
                {
                    GetParameterRequestCount.Close();
                    GetParameterRequestCount.Dispose();
                    GetParameterRequestCount = null;
                }

                if (GetParameterRequestElapsedTime != null)
                {
                    GetParameterRequestElapsedTime.Close();
                    GetParameterRequestElapsedTime.Dispose();
                    GetParameterRequestElapsedTime = null;
                }

                if (SetupRequestCount != null)
                {
                    SetupRequestCount.Close();
                    SetupRequestCount.Dispose();
                    SetupRequestCount = null;
                }

                if (SetupRequestErrorCount != null)
                {
                    SetupRequestErrorCount.Close();
                    SetupRequestErrorCount.Dispose();
                    SetupRequestErrorCount = null;
                }

                if (SetupRequestElapsedTime != null)
                {
                    SetupRequestElapsedTime.Close();
                    SetupRequestElapsedTime.Dispose();
                    SetupRequestElapsedTime = null;
                }

                if (AnnounceRequestElapsedTime != null)
                {
                    AnnounceRequestElapsedTime.Close();
                    AnnounceRequestElapsedTime.Dispose();
                    AnnounceRequestElapsedTime = null;
                }

                if (AnnounceRequestCount != null)
                {
                    AnnounceRequestCount.Close();
                    AnnounceRequestCount.Dispose();
                    AnnounceRequestCount = null;
                }

                if (AnnounceRequestErrorCount != null)
                {
                    AnnounceRequestErrorCount.Close();
                    AnnounceRequestErrorCount.Dispose();
                    AnnounceRequestErrorCount = null;
                }
            }
            catch (Exception)
            {
                // Nothing we can do
            }
        }

        /// <summary>
        /// Opens the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        public void Open(Type type)
        {
            // Failures while opening or creating counters are swallowed; afterwards, check
            // IsOpened on the counters the caller needs before relying on them.
            try
            {
                // Type.Provider has no case, so opening with it leaves every counter as it was.
                switch (type)
                {
                    case Type.MediaRouter:
                        {
                            OpenMediaRouterCounters();
                            // One failed counter in each group is taken as a sign that the counter
                            // category is missing or incomplete on this machine.
                            if (!DescribeRequestCount.IsOpened || !GetParameterRequestCount.IsOpened)
                            {
                                // Category.Exists cannot detect an older category that lacks the
                                // GetParameter counters, so a failed GetParameter open forces the
                                // category to be recreated.
                                CreatePerformanceCountersForMediaRouter(!GetParameterRequestCount.IsOpened); // We force the counter recreation if GetParameter counter fails to open since we use it's absence to determine if we need to force recreate counters
                                // The counters are reopened after creation because the first open
                                // returned closed instances.
                                OpenMediaRouterCounters();
                            }
                            break;
                        }

                    case Type.Redirector:
                        {
                            OpenRedirectorCounters();
                            // Only Describe is tested here; the Redirector category is created
                            // only when it does not exist at all.
                            if (!DescribeRequestCount.IsOpened)
                            {
                                CreatePerformanceCountersForRedirectors();
                                OpenRedirectorCounters();
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
                // Nothing we can do
            }
        }

        /// <summary>
        /// Creating a category usually needs administrative rights; any failure is swallowed and
        /// only shows up later as counters that stay closed.
        /// </summary>
        private static void CreatePerformanceCountersForMediaRouter(bool force)
        {
            try
            {
                if (force || !System.Diagnostics.PerformanceCounterCategory.Exists("Lantedor.StreamManagement.MediaRouter"))
                {
                    PerformanceCounters.CreateCounter(typeof(PerformanceCounters.MediaRouter));
                }
            }
            catch (Exception)
            {
                // Nothing we can do
            }
        }

        private static void CreatePerformanceCountersForRedirectors()
        {
            try
            {
                if (System.Diagnostics.PerformanceCounterCategory.Exists("Lantedor.StreamManagement.Redirectors") == false)
                {
                    PerformanceCounters.CreateCounter(typeof(PerformanceCounters.Redirectors));
                }
            }
            catch (Exception)
            {
                // Nothing we can do
            }
        }

        /// <summary>
        /// Assigns all twelve properties, replacing instances from an earlier open without closing
        /// them.
        /// </summary>
        private void OpenMediaRouterCounters()
        {
            DescribeRequestCount = PerformanceCounters.MediaRouter.DescribeRequests.Open<NumberOfPerformanceCounter>();
            DescribeRequestErrorCount = PerformanceCounters.MediaRouter.DescribeRequestErrors.Open<NumberOfPerformanceCounter>();
            DescribeRequestElapsedTime = PerformanceCounters.MediaRouter.AverageDescribeTime.Open<AverageTimer32PerformanceCounter>();

            GetParameterRequestCount = PerformanceCounters.MediaRouter.GetParameterRequests.Open<NumberOfPerformanceCounter>();
            GetParameterRequestErrorCount = PerformanceCounters.MediaRouter.GetParameterRequestErrors.Open<NumberOfPerformanceCounter>();
            GetParameterRequestElapsedTime = PerformanceCounters.MediaRouter.AverageGetParameterTime.Open<AverageTimer32PerformanceCounter>();

            SetupRequestCount = PerformanceCounters.MediaRouter.SetupRequests.Open<NumberOfPerformanceCounter>();
            SetupRequestErrorCount = PerformanceCounters.MediaRouter.SetupRequestErrors.Open<NumberOfPerformanceCounter>();
            SetupRequestElapsedTime = PerformanceCounters.MediaRouter.AverageSetupTime.Open<AverageTimer32PerformanceCounter>();

            AnnounceRequestCount = PerformanceCounters.MediaRouter.AnnounceRequests.Open<NumberOfPerformanceCounter>();
            AnnounceRequestErrorCount = PerformanceCounters.MediaRouter.AnnounceRequestErrors.Open<NumberOfPerformanceCounter>();
            AnnounceRequestElapsedTime = PerformanceCounters.MediaRouter.AverageAnnounceTime.Open<AverageTimer32PerformanceCounter>();
        }

        /// <summary>
        /// Only the Describe and Setup count and time counters exist for redirectors; the error,
        /// GetParameter and Announce properties are left untouched.
        /// </summary>
        private void OpenRedirectorCounters()
        {
            DescribeRequestCount = PerformanceCounters.Redirectors.DescribeRequests.Open<NumberOfPerformanceCounter>();
            DescribeRequestElapsedTime = PerformanceCounters.Redirectors.AverageDescribeTime.Open<AverageTimer32PerformanceCounter>();

            SetupRequestCount = PerformanceCounters.Redirectors.SetupRequests.Open<NumberOfPerformanceCounter>();
            SetupRequestElapsedTime = PerformanceCounters.Redirectors.AverageSetupTime.Open<AverageTimer32PerformanceCounter>();
        }

        #endregion
    }
}
