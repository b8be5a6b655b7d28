namespace Lantedor.StreamManagement.Role.Common
{
    /// <summary>
    /// Provides constant information
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Gets the default database name
        /// </summary>
        public const string DefaultDatabaseName = "StreamLocatorSQL";

        /// <summary>
        /// Gets the default database server
        /// </summary>
        public const string DefaultDatabaseServer = @"(local)\SQLExpress";

        /// <summary>
        /// Gets the RTSP default port.
        /// </summary>
        public const int RtspDefaultPort = 554;

        /// <summary>
        /// Gets the Media Router role name
        /// </summary>
        public const string RoleName = "MediaRouter";

        /// <summary>
        /// Gets the Media Router traces name
        /// </summary>
        public const string MediaRouterTraces = "Media Router traces";

        /// <summary>
        /// Gets the Media Router commands name
        /// </summary>
        public const string MediaRouterCommands = "Media Router commands";
    }
}
