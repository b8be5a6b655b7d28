namespace Lantedor.Media.Gateway.Controllers.Api
{
    /// <summary>
    /// The playback command type
    /// </summary>
    public enum PlaybackCommandType
    {
        /// <summary>
        /// Play command
        /// </summary>
        Play,

        /// <summary>
        /// Pause command
        /// </summary>
        Pause,

        /// <summary>
        /// Resume command
        /// </summary>
        Resume,

        /// <summary>
        /// Play next frame command
        /// </summary>
        PlayNextFrame,

        /// <summary>
        /// Play previous frame command
        /// </summary>
        PlayPreviousFrame
    }
}
