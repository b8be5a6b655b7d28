// Written from its callers in 051: the health statuses of the archiver's archive consolidation transfer groups.
namespace Lantedor.HealthMonitoring.Providers
{
    public interface IArchiveConsolidationStatusProvider : IStatusProvider
    {
        void RaiseTransferGroupArchiveConsolidationSuccess(string message);
        void RaiseTransferGroupArchiveConsolidationFailure(string message);
        void RaiseTransferGroupArchiveConsolidationPartialFailure(string message);
    }
}
