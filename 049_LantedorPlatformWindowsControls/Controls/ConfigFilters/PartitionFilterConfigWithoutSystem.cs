// Written from its callers in 040 (the partition filters of the cardholder status and credential manager reports).
namespace Lantedor.Platform.Windows.Controls.ConfigFilters
{
    /// <summary>
    /// The partition filter of the reports that list what users made. The entity browser offers the partitions as
    /// <see cref="PartitionFilterConfig"/> does; it has no way to hide the system partition, so none is hidden here.
    /// </summary>
    public class PartitionFilterConfigWithoutSystem : PartitionFilterConfig
    {
    }
}
