// Written from its callers in 054 (a snapshot's audit metadata): a sequence of video the metadata tells of.
using Lantedor.Synergis.Common.Interfaces.Datatypes;

namespace Lantedor.Synergis.Common.Interfaces.Reporting.Video
{
    public class G64xSequence
    {
        public string CameraName { get; set; }

        /// <summary>Where the camera stands; the default coordinate when it has no location.</summary>
        public Coordinate CameraLocation { get; set; } = new Coordinate();

        /// <summary>The sequence's start, as text in the zone its times are shown in.</summary>
        public string StartTime { get; set; }

        /// <summary>The sequence's end, as text; empty for a single picture.</summary>
        public string EndTime { get; set; }
    }
}
