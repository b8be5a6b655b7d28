// Written from its callers in 054 (the sequential playback of an incident's tile recording plays each entry: its
// source camera or file, over its time range).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    /// <summary>One entry of a tile recording attached to an incident: what the tile played, and when.</summary>
    public class TilePlayback
    {
        /// <summary>The camera played.</summary>
        public Guid Source { get; set; }

        /// <summary>The playback source the camera's video was read from, or null for the default one.</summary>
        public string SourceUri { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
