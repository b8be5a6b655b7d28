// Written from its callers in 051: the health statuses of the archiver's trickling transfer groups.
namespace Lantedor.HealthMonitoring.Providers
{
    public interface ITricklingStatusProvider : IStatusProvider
    {
        void RaiseTransferGroupTricklingSuccess(string message);
        void RaiseTransferGroupTricklingFailure(string message);
        void RaiseTransferGroupTricklingPartialFailure(string message);
    }
}
