namespace Lantedor.Media.Gateway.Controllers.Api
{
    /// <summary>
    /// Indicates the intended usage of a stream.
    /// </summary>
    /// <remarks><para>This enumeration can be used by an agent to recognized the intended usage of one or more Stream class instances
    /// and affect the way the media source is configured.</para>
    /// <para>Do not change the order of the values in the enumeration as they are used to store configurations.</para></remarks>
    public enum StreamUsage
    {
        /// <summary>
        /// The default usage of a stream is to display live media.
        /// </summary>
        Live,

        /// <summary>
        /// This instance is used to play recorded media.
        /// </summary>
        Recording,

        /// <summary>
        /// This instance is used to play media is used remotely.
        /// </summary>
        Remote,

        /// <summary>
        /// This instance is used to play media with low resolution and low latency.
        /// </summary>
        LowResolution,

        /// <summary>
        /// This instance is used to play media with high resolution and high latency.
        /// </summary>
        HighResolution
    }
}
