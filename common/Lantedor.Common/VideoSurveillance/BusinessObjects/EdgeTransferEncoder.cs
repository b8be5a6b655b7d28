// Written from its callers in 051 (ArchiveTransferManager's edge transfer state): an edge recorder
// of an edge transfer group, with the camera it records and the camera's name.
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class EdgeTransferEncoder : IEdgeTransferEncoder
    {
        public Guid Encoder { get; set; }
        public bool TransferOnConnection { get; set; }
        public bool TransferOnSchedule { get; set; }
        public Guid Group { get; set; }
        public Guid Usage { get; set; }
        public Guid Camera { get; set; }
        public string CameraName { get; set; }
    }
}
