// Written from its callers in 051.
namespace Lantedor.HealthMonitoring.Providers
{
    public class TricklingStatusProvider : StatusProviderBase, ITricklingStatusProvider
    {
        /// <summary>
        /// The edge flag is fixed for the provider's life: it is set only here and has no setter.
        /// </summary>
        public TricklingStatusProvider(bool isEdgeTransfer)
        {
            IsEdgeTransfer = isEdgeTransfer;
        }

        public bool IsEdgeTransfer { get; }

        /// <summary>
        /// As with the other providers, each outcome reaches listeners only as a distinct Status
        /// string.
        /// </summary>
        public void RaiseTransferGroupTricklingSuccess(string message) => Raise("TransferGroupTricklingSuccess", message);
        public void RaiseTransferGroupTricklingFailure(string message) => Raise("TransferGroupTricklingFailure", message);
        public void RaiseTransferGroupTricklingPartialFailure(string message) => Raise("TransferGroupTricklingPartialFailure", message);
    }
}
