namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>
    /// Capabilities of Intrusion.
    /// </summary>
    public enum CapabilityType
    {
        /// <summary>
        /// An unknown capability.
        /// </summary>
        None,

        /// <summary>
        /// Capability to delete logs after being done.
        /// </summary>
        ClearLogsAfterDownloadCompleted,
    }
}
