// Written from its raiser (FieldOfViewAdorner.OnPtzChanged) and handler (MapFieldOfViewsMonitoring):
// the position a camera's field of view was dragged to.
using System;

namespace Lantedor.Platform.Maps.Controls
{
    public class FieldOfViewAdornerPtzArgs : EventArgs
    {
        public FieldOfViewAdornerPtzArgs(Guid entityId, double pan, double tilt, double zoom)
        {
            EntityId = entityId;
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        /// <summary>The camera.</summary>
        public Guid EntityId { get; private set; }

        public double Pan { get; private set; }

        public double Tilt { get; private set; }

        public double Zoom { get; private set; }
    }
}
