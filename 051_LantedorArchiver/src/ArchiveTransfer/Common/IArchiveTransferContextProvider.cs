/*
 * Hands out the IArchiveTransferContext for one pair of stream and group configurations.
 */
using System;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    public interface IArchiveTransferContextProvider : IDisposable
    {
        IArchiveTransferContext Get(ITransferStreamConfig streamConfig, ITransferGroupConfig groupConfig);
    }
}
