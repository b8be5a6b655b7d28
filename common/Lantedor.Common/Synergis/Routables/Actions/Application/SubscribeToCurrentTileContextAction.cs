// Written from its callers in 054 (the CCTV keyboard follows the tile selected on a monitor of another
// application): asks the recipient application to send its current tile context of the monitor to the subscriber.
using System;

namespace Lantedor.Synergis.Routables.Actions.Application
{
    public class SubscribeToCurrentTileContextAction : Action
    {
        /// <summary>The application the tile context is sent to.</summary>
        public Guid Subscriber { get; set; }

        /// <summary>The monitor's logical id.</summary>
        public int MonitorId { get; set; }
    }
}
