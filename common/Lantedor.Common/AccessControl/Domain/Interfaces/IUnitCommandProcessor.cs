using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Sends commands (synchronization, reset, lockdown, firmware) to units.</summary>
    public interface IUnitCommandProcessor
    {
        void Send(Guid unitGuid, UnitCommand command);
    }
}
