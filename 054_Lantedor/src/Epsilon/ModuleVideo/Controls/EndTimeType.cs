namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    /// <summary>
    /// How the end of a video export is set.
    /// </summary>
    public enum EndTimeType
    {
        /// <summary>
        /// The Video Export will never cease
        /// </summary>
        Infinite = 0,
        /// <summary>
        /// The Video Export will end after a number of seconds relative to its start time
        /// </summary>
        Relative = 1,
        /// <summary>
        /// The Video Export will end at a certain date and time, regardless of its start time
        /// </summary>
        Absolute = 2
    }
}
