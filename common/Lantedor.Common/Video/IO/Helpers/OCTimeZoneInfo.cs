// Written from its callers in 051 (archive file headers of imports and test archives): the time
// zone an archive file's header gives its camera, as the hash of the zone's id and its dates.
namespace Lantedor.Video.IO.Helpers
{
    public class OCTimeZoneInfo
    {
        public ushort[] DaylightDate { get; set; }
        public ushort[] StandardDate { get; set; }
        public ulong TimezoneIndex { get; set; }
    }
}
