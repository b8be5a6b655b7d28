namespace Lantedor.Media.Gateway.Source.Writers
{
    /// <summary>
    /// The stream channel enum.
    /// </summary>
    enum StreamChannel
    {
        /// <summary>
        /// Primary data.
        /// </summary>
        PrimaryData,

        /// <summary>
        /// Event.
        /// </summary>
        Event
    }
}
