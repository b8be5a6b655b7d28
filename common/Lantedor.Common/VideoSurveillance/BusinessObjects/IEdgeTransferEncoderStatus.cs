// Written from its callers in 051: the engine's edge transfer state of one recorder (indices
// into the engine's status and detail names).
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public interface IEdgeTransferEncoderStatus
    {
        Guid Encoder { get; }
        int Status { get; }
        int Details { get; }
        DateTime LastTransferedFrame { get; }
        DateTime LastTransferStart { get; }
        DateTime LastTransferEnd { get; }
        DateTime NextTransferStart { get; }
        DateTime LastDownloadAttempt { get; }
        Guid Group { get; }
    }
}
