// Written from the calls of 051's UnitControlProxy.
using System;

namespace Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface
{
    /// <summary>Where a PTZ camera points, as its unit reports it.</summary>
    public class UnitControlPtzCoordinatesEventArgs : EventArgs
    {
        public UnitControlPtzCoordinatesEventArgs(Guid encoderId, float pan, float tilt, float zoom)
        {
            EncoderId = encoderId;
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public Guid EncoderId { get; }
        public float Pan { get; }
        public float Tilt { get; }
        public float Zoom { get; }
    }
}
