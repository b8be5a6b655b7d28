using System.Collections.Generic;
using Lantedor.Archiver.Entities;
using Lantedor.Concurrency;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Defines a transfer strategy that can be used to change the default behavior of an IArchiveTransferController.
    /// The transfer controller requires a strategy to work but it is up to the strategy if it requires operating on
    /// a specific TransferGroup or not.
    /// </summary>
    public interface ITransferStrategy
    {
        /// <summary>
        /// Allow the strategy to determine the next transfer that should be performed.
        /// </summary>
        IEnumerator<IContinuation> GotoNextTransferAsync();
    }
}
