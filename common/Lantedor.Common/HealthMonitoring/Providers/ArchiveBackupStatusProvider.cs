// Written from its callers in 051.
namespace Lantedor.HealthMonitoring.Providers
{
    public class ArchiveBackupStatusProvider : StatusProviderBase, IArchiveBackupStatusProvider
    {
        /// <summary>
        /// Raise records the fixed status name and the message as LastStatus and tells StatusRaised
        /// listeners, unless the provider was disposed.
        /// </summary>
        public void RaiseTransferGroupBackupSuccess(string message) => Raise("TransferGroupBackupSuccess", message);
        public void RaiseTransferGroupBackupFailure(string message) => Raise("TransferGroupBackupFailure", message);
    }
}
