namespace Lantedor.IntrusionDetection.Ddk.Enumerations
{
    /// <summary>
    /// Represents the states of a software module (e.g. Intrusion Detection).
    /// </summary>
    public enum RunningState
    {
        /// <summary>
        /// Scan task was never requested.
        /// </summary>
        Unknown,

        /// <summary>
        /// Task failed or did not start properly.
        /// </summary>
        NotRunning,

        /// <summary>
        /// Task is running but with the issues.
        /// </summary>
        Warning,

        /// <summary>
        /// Task is running.
        /// </summary>
        Running,
    }
}
