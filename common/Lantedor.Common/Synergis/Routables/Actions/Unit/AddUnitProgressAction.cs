using System;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>A role's notice on the enrolment a client asked for (by the request's id).</summary>
    public class AddUnitProgressAction : Lantedor.Synergis.Routables.Actions.Action
    {
        /// <summary>The id of the request (the enrolment action) this tells of.</summary>
        public Guid RequestId { get; set; }
        public ManualUnitEnrollmentState State { get; set; }
        public int ProgressPercent { get; set; }
        /// <summary>The text of the notice: a string resource, with its format parameters (as text: the Access Manager
        /// sends each as a string, and 039's enroller shows each warning parameter as a status line).</summary>
        public int ResourceId { get; set; }
        public string[] FormatParameters { get; set; }
        /// <summary>The extension's own error code (a <see cref="UnitEnrollmentError"/> for intrusion units).</summary>
        public int DeviceSpecificErrorCode { get; set; }
        /// <summary>The type number of the unit's extension.</summary>
        public byte UnitType { get; set; }
        /// <summary>Where the unit was reached (its address), as the notice shows it.</summary>
        public string EndPointDescription { get; set; }
        /// <summary>The role (agent) that sent the notice.</summary>
        public Guid SourceAgent { get; set; }
    }
}
