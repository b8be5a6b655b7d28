// Written from its callers in 051: the health statuses of the archiver's backup transfer groups.
namespace Lantedor.HealthMonitoring.Providers
{
    public interface IArchiveBackupStatusProvider : IStatusProvider
    {
        void RaiseTransferGroupBackupSuccess(string message);
        void RaiseTransferGroupBackupFailure(string message);
    }
}
