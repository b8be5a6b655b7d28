// Written from its callers in 054 (the hardware information dialog): a decoder of this machine the media engine lists,
// with the monitors its card drives.
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class HardwareInformation
    {
        /// <summary>Whether the decoder is a processor or a graphics card.</summary>
        public HardwareType Hardware { get; set; }

        /// <summary>The image the dialog shows for it (a resource URI).</summary>
        public string Image { get; set; }

        /// <summary>The names of the monitors the card drives.</summary>
        public List<string> MonitorsName { get; } = new List<string>();
    }
}
