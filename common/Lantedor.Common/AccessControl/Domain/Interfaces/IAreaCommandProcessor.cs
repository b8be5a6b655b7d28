using System;
using Lantedor.AccessControl.Domain.Entities;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Sends commands (people counts) to areas.</summary>
    public interface IAreaCommandProcessor
    {
        void Send(Guid areaGuid, AreaCommand command);
    }
}
