using System;
using System.Collections.Generic;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An intrusion area entity of the directory: its state, its inputs, and the commands sent to its role.</summary>
    public interface IBOIntrusionArea : IBOEntity
    {
        ArmingState ArmingState { get; }
        IntrusionAlarmState AlarmState { get; }
        IntrusionAreaCapabilities Capabilities { get; }
        bool Running { get; }
        bool IsFederated { get; }
        /// <summary>The area's name on its panel.</summary>
        string PhysicalName { get; set; }
        /// <summary>The intrusion unit the area belongs to.</summary>
        Guid IntrusionUnit { get; set; }
        /// <summary>The input devices assigned to the area.</summary>
        IList<Guid> Inputs { get; }
        IList<Guid> Cameras { get; }
        void SetInputs(IEnumerable<Guid> inputs);
        void AddOwner(EntityOwnershipInfo owner);
        void ArmZone(ArmingData arming);
        void DisarmZone();
        void TriggerIntrusionAlarm();
        void SilenceIntrusionAlarm();
        void AcknowledgeIntrusionAlarm();
    }
}
