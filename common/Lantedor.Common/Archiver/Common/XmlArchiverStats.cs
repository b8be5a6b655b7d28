// Written from its callers in 054 (the system status page's archiver role statistics; see XmlArchiverRoleStatistics).
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.Common
{
    /// <summary>One archiver agent's statistics at the time they were captured.</summary>
    public class XmlArchiverStats
    {
        public DateTime CaptureTime { get; set; }
        public int ActiveCameras { get; set; }
        public int ArchivingCameras { get; set; }
        /// <summary>Bits per second received from the units.</summary>
        public double TotalRecvBitrate { get; set; }
        /// <summary>Bits per second written to the disks.</summary>
        public double TotalWriteBitrate { get; set; }
        public List<XmlDiskGroupStats> DiskGroupStats { get; set; } = new List<XmlDiskGroupStats>();
    }
}
