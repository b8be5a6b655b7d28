namespace Lantedor.Media.Gateway.Utility
{
    /// <summary>
    /// Indicates the origin of the settings for a given request.
    /// </summary>
    public enum ConfigurationSource
    {
        /// <summary>
        /// Indicates that there is no source
        /// to avoid nulls.
        /// </summary>
        Unspecified,
        /// <summary>
        /// The server should default use its own settings for this type of request.
        /// </summary>
        UseServerDefault,

        /// <summary>
        /// The server should use settings specified along with session the creation request.
        /// </summary>
        UseInputStream,

        /// <summary>
        /// Not currently used, but available to implementation at will (last fall back).
        /// </summary>
        UseSpecific
    }
}
