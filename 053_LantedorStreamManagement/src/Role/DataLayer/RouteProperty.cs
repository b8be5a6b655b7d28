using System;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Describes property of a route.
    /// </summary>
    [Flags]
    public enum RouteProperty
    {
        /// <summary>
        /// No special behavior.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Is route is part of a route by hierarchy.
        /// </summary>
        Hierarchical = 0x1,

        /// <summary>
        /// Defines whether route has to be automatically when a new subnet is detected
        /// </summary>
        Default = 0x2,
    }
}
