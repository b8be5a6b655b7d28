using Lantedor.AccessControl.Domain.Entities;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior;

namespace Lantedor.AccessControl
{
    /// <summary>Runs output behaviors (on, off, pulses) on the role's outputs.</summary>
    public interface IOutputBehaviorRunnerService
    {
        void Start(DeviceReference output, OutputBehaviorDescription behavior);
    }
}
