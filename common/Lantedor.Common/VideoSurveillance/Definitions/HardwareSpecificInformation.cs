// Written from its callers in 054 (the hardware information dialog and builder): the loads of a graphics card, which
// the media engine reports.
namespace Lantedor.VideoSurveillance.Definitions
{
    public class HardwareSpecificInformation
    {
        /// <summary>The load of the card's graphics engine, in percent.</summary>
        public int GpuLoad { get; set; }

        /// <summary>The load of the card's memory controller, in percent.</summary>
        public int MemoryControllerLoad { get; set; }

        /// <summary>The load of the card's video decoding engine, in percent.</summary>
        public int VideoEngineLoad { get; set; }
    }
}
