// Written from its callers in 051: a camera's retention on a disk group.
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public interface IEncoderDiskInfo
    {
        Guid EncoderId { get; }
        int Retention { get; }
        bool RetentionEnabled { get; }
    }
}
