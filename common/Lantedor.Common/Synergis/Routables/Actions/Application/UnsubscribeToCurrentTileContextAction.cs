// Written from its callers in 054 (the CCTV keyboard leaves a monitor of another application): stops the tile
// context the subscription asked for.
using System;

namespace Lantedor.Synergis.Routables.Actions.Application
{
    public class UnsubscribeToCurrentTileContextAction : Action
    {
        /// <summary>The application the tile context was sent to.</summary>
        public Guid Unsubscriber { get; set; }

        /// <summary>The monitor's logical id.</summary>
        public int MonitorId { get; set; }
    }
}
