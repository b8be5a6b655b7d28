// Written from its callers in 051: one edge recorder of an edge transfer group.
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public interface IEdgeTransferEncoder
    {
        Guid Encoder { get; }
        bool TransferOnConnection { get; }
        bool TransferOnSchedule { get; }
        Guid Group { get; }
        Guid Usage { get; }
    }
}
