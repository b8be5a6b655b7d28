// Written from its callers in 054 (the system status page's archiver role statistics; see XmlArchiverRoleStatistics).

namespace Lantedor.Archiver.Common
{
    public class XmlDiskStats
    {
        public double LoadPercent { get; set; }
        /// <summary>Bytes.</summary>
        public double UsedSpace { get; set; }
    }
}
