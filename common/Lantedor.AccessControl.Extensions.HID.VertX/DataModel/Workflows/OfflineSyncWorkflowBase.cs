/*
 * Base for one synchronization run of a unit. The constructor stores the request and the owning
 * extension for subclasses. Run forwards its keep-alive callback to DoRun and returns that result
 * unchanged, so all of the work, and any exception, comes from the subclass.
 */
using System;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows
{
    /// <summary>One synchronization run of a unit: DoRun does the work, inside the unit's synchronization state.</summary>
    public abstract class OfflineSyncWorkflowBase : IOfflineSynchronizationWorkflow
    {
        protected OfflineSyncWorkflowBase(IOfflineSynchronizationInfo info, ExtensionBase parent)
        {
            Info = info;
            Parent = parent;
        }

        public IOfflineSynchronizationInfo Info { get; private set; }

        protected ExtensionBase Parent { get; private set; }

        public VertXSuccessfulOfflineSynchronizationResult Run(Action<TimeSpan> keepAlive)
        {
            return DoRun(keepAlive);
        }

        protected abstract VertXSuccessfulOfflineSynchronizationResult DoRun(Action<TimeSpan> keepAlive);
    }
}
