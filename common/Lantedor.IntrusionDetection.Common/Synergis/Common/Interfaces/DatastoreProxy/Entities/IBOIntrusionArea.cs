using System;
using System.Collections.Generic;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>
    /// An intrusion area entity of the directory: its state, its inputs, and the commands sent to its role. It is the
    /// area that 047 and 050 know by its cameras (<see cref="Lantedor.Synergis.Common.Interfaces.Datastore.IBOIntrusionArea"/>), with what the
    /// intrusion module reads and sends.
    /// </summary>
    public interface IBOIntrusionArea : Lantedor.Synergis.Common.Interfaces.Datastore.IBOIntrusionArea
    {
        ArmingState ArmingState { get; }
        IntrusionAlarmState AlarmState { get; }
        IntrusionAreaCapabilities Capabilities { get; }
        bool Running { get; }
        Lantedor.Synergis.Common.Enumerations.RunningState RunningState { get; }
        /// <summary>Whether an input of the area is bypassed, or in trouble (043's status page).</summary>
        bool IsBypassed { get; }
        bool InputTrouble { get; }
        bool IsFederated { get; }
        /// <summary>The area's name on its panel.</summary>
        string PhysicalName { get; set; }
        /// <summary>The intrusion unit the area belongs to.</summary>
        Guid IntrusionUnit { get; set; }
        /// <summary>The input devices assigned to the area.</summary>
        IList<Guid> Inputs { get; }
        void SetInputs(IEnumerable<Guid> inputs);
        void AddOwner(EntityOwnershipInfo owner);
        void ArmZone(ArmingData arming);
        void DisarmZone();
        void TriggerIntrusionAlarm();
        void SilenceIntrusionAlarm();
        void AcknowledgeIntrusionAlarm();
    }
}
