using System;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows;

namespace Lantedor.AccessControl.Extensions.Interfaces
{
    /// <summary>One run of a unit's offline synchronization.</summary>
    public interface IOfflineSynchronizationWorkflow
    {
        VertXSuccessfulOfflineSynchronizationResult Run(Action<TimeSpan> keepAlive);
    }
}
