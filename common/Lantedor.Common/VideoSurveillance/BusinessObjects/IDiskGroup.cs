// Written from its callers in 051: a group of archive disks and the cameras recorded on it.
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public interface IDiskGroup
    {
        Guid Guid { get; }
        string Name { get; }
        object[] GetEncoderDiskInfos();
    }
}
