using System;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Makes the agent that keeps a unit connected.</summary>
    public interface IUnitConnectionAgentFactory
    {
        IUnitConnectionAgent Create(Guid unitGuid, string serialNumber, IUnitRepository unitRepository, byte extensionType);
    }
}
