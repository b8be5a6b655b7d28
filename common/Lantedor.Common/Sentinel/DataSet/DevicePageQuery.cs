// Written from its callers in 039 (the I/O zone's input and output searches): a page of devices (inputs, outputs,
// readers), restricted to units and to how the devices are assigned.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class DevicePageQuery : EntityPageQuery
    {
        /// <summary>Which devices the assignment of theirs lets through.</summary>
        public enum AssignmentStatus
        {
            /// <summary>Every device.</summary>
            All,

            /// <summary>Only the devices no entity (a door, a zone) has as a member.</summary>
            NoMemberOwnerOnly,

            /// <summary>Only the devices nothing uses.</summary>
            Unassigned,
        }

        public AssignmentStatus Assignment { get; set; }

        /// <summary>The units the devices must be under; empty for any.</summary>
        public List<Guid> Units { get; } = new List<Guid>();

        /// <summary>The kinds of device let through (doors, outputs, ...); empty for any.</summary>
        public List<Lantedor.Synergis.Common.Enumerations.DeviceType> DeviceType { get; } = new List<Lantedor.Synergis.Common.Enumerations.DeviceType>();
    }
}
