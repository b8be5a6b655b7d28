// Written from its callers in 051.
namespace Lantedor.HealthMonitoring.Providers
{
    public class ArchiveConsolidationStatusProvider : StatusProviderBase, IArchiveConsolidationStatusProvider
    {
        /// <summary>
        /// The three outcomes differ only in the status name given to Raise; listeners tell them
        /// apart by Status, and LastStatus holds only the latest, so a success replaces an earlier
        /// partial failure.
        /// </summary>
        public void RaiseTransferGroupArchiveConsolidationSuccess(string message) => Raise("TransferGroupArchiveConsolidationSuccess", message);
        public void RaiseTransferGroupArchiveConsolidationFailure(string message) => Raise("TransferGroupArchiveConsolidationFailure", message);
        public void RaiseTransferGroupArchiveConsolidationPartialFailure(string message) => Raise("TransferGroupArchiveConsolidationPartialFailure", message);
    }
}
