/*
 * Base for panel hardware changes that double as event arguments. It maps the IIntrusionUnitChange
 * members onto the inherited event fields and keeps AlarmPanel and BoIntrusionUnit in explicit
 * auto-properties. Visit sends every subclass to the processor's hardware-change overload.
 */
using System;
using System.Threading.Tasks;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>Base of the panel's hardware condition changes.</summary>
    public abstract class IntrusionUnitHardwareChange : IntrusionUnitChangedEventArgs, IIntrusionUnitHardwareChange
    {
        public abstract bool IsActive { get; }

        AlarmPanel IIntrusionUnitChange.AlarmPanel { get; set; }
        IBOIntrusionUnit IIntrusionUnitChange.BoIntrusionUnit { get; set; }
        string IIntrusionUnitChange.IntrusionUnitIdentifier => IntrusionUnitIdentifier;
        DateTime IIntrusionUnitChange.Timestamp => Timestamp;
        string IIntrusionUnitChange.UniqueId => UniqueId;

        Task IChange.Visit(IChangeProcessor processor) => processor.Process(this);
    }
}
