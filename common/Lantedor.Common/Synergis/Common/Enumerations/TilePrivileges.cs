using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // The privileges that 048's tile layout checks, written from that caller.
    public partial struct Privilege
    {
        /// <summary>Playing back recorded video.</summary>
        public static readonly Privilege AllowPlaybackVideo = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2c10"));
        /// <summary>Changing the pattern of a monitoring page's tiles.</summary>
        public static readonly Privilege ChangeTilePattern = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2c11"));
        /// <summary>Creating incidents.</summary>
        public static readonly Privilege CreateIncidents = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2c12"));
        /// <summary>Starting and stopping the cycling of a tile's contents.</summary>
        public static readonly Privilege StartStopSequence = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2c13"));
    }
}
