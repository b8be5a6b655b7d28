// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>Sends a firmware to units, to be installed at a time; without a firmware it cancels their pending upgrades.</summary>
    public class FirmwareUpgradeAction : Action
    {
        public FirmwareUpgradeAction()
        {
            ActionType = ActionType.SendFirmwareUpgrades;
        }

        public List<Guid> Units { get; set; } = new List<Guid>();
        public DateTime UpgradeTime { get; set; }
        public byte[] BinaryPayload { get; set; }
        public string FileName { get; set; }
        public bool UpgradeDownstreamDevices { get; set; }
    }
}
