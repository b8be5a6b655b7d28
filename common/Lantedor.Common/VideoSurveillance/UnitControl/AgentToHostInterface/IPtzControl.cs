// Written from its caller in 051 (PtzManager): the unit-control service's PTZ entry, which the
// archiver's PTZ service hands each validated command to.
using System;

namespace Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface
{
    /// <summary>Passes a PTZ command on to the unit that drives the encoder.</summary>
    public interface IPtzControl
    {
        void ControlPtz(Guid encoderId, int commandType, int parameter1, int parameter2, string parameter3);
    }
}
