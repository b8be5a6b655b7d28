/*
 * Starts an output behavior by sending a RunOutputBehavior command to the unit named in the
 * output's device reference. It checks only that a behavior was given and that the output has a
 * unit. Choosing the output number and the pulse timing is left to the unit command processor. A
 * static helper builds a behavior description from a Directory entity for callers that hold only
 * its guid.
 */
using System;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior;
using Lantedor.Sentinel.Common.XmlBusinessObjects.OutputBehavior;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl
{
    /// <summary>Runs an output behavior by sending it to the unit that holds the output.</summary>
    public class OutputBehaviorRunnerService : IOutputBehaviorRunnerService
    {
        private readonly IUnitCommandProcessor m_units;

        public OutputBehaviorRunnerService(IUnitCommandProcessor units)
        {
            m_units = units;
        }

        /// <summary>The description of the Directory's output behavior entity; null when it is unknown or unreadable.</summary>
        public static OutputBehaviorDescription BehaviorFromGuid(IDatastoreProxy proxy, Guid outputBehavior)
        {
            // Returns null only when the entity is missing; a failure to deserialize the entity's
            // XML data is not caught here.
            var bo = proxy.EntityManager.GetEntity<IBOOutputBehavior>(outputBehavior);
            return bo == null ? null : OutputBehaviorDescriptionF.FromXml(bo.Name, XmlOutputBehavior.Deserialize(bo.XmlData));
        }

        public void Start(DeviceReference output, OutputBehaviorDescription behavior)
        {
            if (behavior == null)
                throw new ArgumentNullException(nameof(behavior), "The output behavior is unknown");
            // An empty unit guid means the output cannot be routed, so it is rejected before
            // anything is sent.
            if (output.UnitGuid == Guid.Empty)
                throw new ArgumentException("The output " + output.DeviceGuid + " belongs to no unit", nameof(output));
            m_units.Send(output.UnitGuid, new UnitCommand.RunOutputBehavior(output, behavior));
        }
    }
}
