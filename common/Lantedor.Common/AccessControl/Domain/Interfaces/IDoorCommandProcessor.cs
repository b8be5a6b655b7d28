using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Sends commands to doors (and their readers) through the units that hold them.</summary>
    public interface IDoorCommandProcessor
    {
        void Send(Guid doorGuid, DoorCommand command);
    }
}
