using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A command to a unit.</summary>
    public abstract class UnitCommand
    {
        /// <summary>Pushes the unit's offline data (cards, schedules, doors); Forced even when it seems up to date.</summary>
        public sealed class Synchronize : UnitCommand
        {
            public Synchronize(bool forced, object hint)
            {
                Forced = forced;
                Hint = hint;
            }

            public bool Forced { get; }
            /// <summary>What asked for it (an action, the Directory's hint); null for the role itself.</summary>
            public object Hint { get; }
        }

        /// <summary>Runs an output behavior on one of the unit's outputs.</summary>
        public sealed class RunOutputBehavior : UnitCommand
        {
            public RunOutputBehavior(DeviceReference output, Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior.OutputBehaviorDescription behavior)
            {
                Output = output;
                Behavior = behavior;
            }

            public DeviceReference Output { get; }
            public Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior.OutputBehaviorDescription Behavior { get; }
        }

        public sealed class Reset : UnitCommand
        {
        }

        public sealed class Lockdown : UnitCommand
        {
            public Lockdown(bool activate)
            {
                Activate = activate;
            }

            public bool Activate { get; }
        }

        /// <summary>Installs a firmware at a time; a null firmware cancels the pending upgrade.</summary>
        public sealed class FirmwareUpgrade : UnitCommand
        {
            public FirmwareUpgrade(DateTime upgradeTime, byte[] firmware, string fileName, bool upgradeDownstreamDevices)
            {
                UpgradeTime = upgradeTime;
                Firmware = firmware;
                FileName = fileName;
                UpgradeDownstreamDevices = upgradeDownstreamDevices;
            }

            public DateTime UpgradeTime { get; }
            public byte[] Firmware { get; }
            public string FileName { get; }
            public bool UpgradeDownstreamDevices { get; }
        }

        /// <summary>Enrols a new unit of an extension at its address, answered to the application's request.</summary>
        public sealed class Enroll : UnitCommand
        {
            public Enroll(Guid sourceApplication, Guid requestId, byte extensionType, IUnitConnectionInfo connectionInfo)
            {
                SourceApplication = sourceApplication;
                RequestId = requestId;
                ExtensionType = extensionType;
                ConnectionInfo = connectionInfo;
            }

            public Guid SourceApplication { get; }
            public Guid RequestId { get; }
            public byte ExtensionType { get; }
            public IUnitConnectionInfo ConnectionInfo { get; }
        }
    }
}
