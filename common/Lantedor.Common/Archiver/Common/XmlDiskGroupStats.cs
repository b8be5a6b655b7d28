// Written from its callers in 054 (the system status page's archiver role statistics; see XmlArchiverRoleStatistics).
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Archiver.Common
{
    /// <summary>A disk group's disks: the load and used space of each.</summary>
    public class XmlDiskGroupStats
    {
        public List<XmlDiskStats> Disks { get; set; } = new List<XmlDiskStats>();

        public double GetTotalLoadPercent()
        {
            return Disks.Sum(d => d.LoadPercent);
        }

        /// <summary>Bytes.</summary>
        public double GetTotalUsedSpace()
        {
            return Disks.Sum(d => d.UsedSpace);
        }
    }
}
