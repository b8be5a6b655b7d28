// Written from the calls of 051's UnitControlProxy: the unit-control service of a server (the
// driver host, which is not here; stubs/UnitControl stands in for it), as an archiver agent uses
// it. It announces the cameras it drives, hands their streams and passes PTZ commands on.
using System;
using System.Collections.Generic;
using Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface;

namespace Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface
{
    public interface IUnitControlAgentService : IPtzControl
    {
        /// <summary>Links the archiver agent; answers the cameras the service drives for it.</summary>
        IList<Guid> AssociateWithArchiverAgent(Guid agentId);

        /// <summary>The state of a camera's stream, as text.</summary>
        string QueryStreamingState(Guid deviceId, Guid streamId);

        /// <summary>Starts handing the camera's frames (time, data) to the receiver; disposing the answer stops it.</summary>
        IDisposable OpenStream(Guid encoderId, Action<DateTime, byte[]> frameReceiver);

        event EventHandler<UnitControlEntityEventArgs> EntityDiscovered;
        event EventHandler<UnitControlEntityEventArgs> EntityLost;
        event EventHandler<UnitControlEntityEventArgs> EntityRemoved;
        event EventHandler<UnitControlPtzCoordinatesEventArgs> PtzCoordinates;
    }
}
