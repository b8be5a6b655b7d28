using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Sends commands (arm, disarm) to zones.</summary>
    public interface IZoneCommandProcessor
    {
        void Send(Guid zoneGuid, ZoneCommand command);
    }
}
