/*
 * Adds the intrusion instances to Privilege, each built once from a fixed Guid literal. No field
 * reads another, so it doesn't matter in what order C# runs the static initializers of partial
 * parts in different files, an order it leaves unspecified.
 */
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    public partial struct Privilege
    {
        public static readonly Privilege ArmDisarmIntrusionArea = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2e01"));
        public static readonly Privilege TriggerIntrusionAlarm = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2e02"));
        public static readonly Privilege SilenceIntrusionAlarm = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2e03"));
        public static readonly Privilege AckIntrusionAlarm = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2e04"));
        public static readonly Privilege ModifyIntrusionUnits = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2e05"));
        public static readonly Privilege AddIntrusionDetectionUnits = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2e06"));
    }
}
