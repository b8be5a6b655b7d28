// Written from the calls of 051's UnitControlProxy.
using System;

namespace Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface
{
    /// <summary>A camera the unit-control service announces, loses or removes.</summary>
    public class UnitControlEntityEventArgs : EventArgs
    {
        public UnitControlEntityEventArgs(Guid entityId)
        {
            EntityId = entityId;
        }

        public Guid EntityId { get; }
    }
}
