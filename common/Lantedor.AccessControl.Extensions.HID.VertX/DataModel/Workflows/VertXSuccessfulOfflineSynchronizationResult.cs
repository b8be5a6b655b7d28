using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows
{
    /// <summary>What a synchronization that ran to its end pushed to the unit.</summary>
    public class VertXSuccessfulOfflineSynchronizationResult
    {
        public int CredentialCount { get; set; }

        public long AvailableMemory { get; set; }

        public bool SaveDatabaseRequestFailed { get; set; }

        public List<string> Warnings { get; set; }
    }
}
