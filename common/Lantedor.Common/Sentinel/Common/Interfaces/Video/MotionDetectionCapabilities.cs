// Written from its callers in 054 (the stream, motion detection and zone pages test a stream's motion detection
// capabilities as flags): the capabilities they name. The bits only need to be distinct; the product's own values
// are not in the checkout.
using System;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    [Flags]
    public enum MotionDetectionCapabilities
    {
        None = 0,
        Hardware = 1 << 0,
        Software = 1 << 1,
        Native = 1 << 2,
        SoftwareDetector = 1 << 3,
        MotionZone = 1 << 4,
        IrregularZoneShape = 1 << 5,
        SensitivityByZone = 1 << 6,
        DisableSensitivity = 1 << 7,
        HideMotionZoneThreshold = 1 << 8,
        HideMotionOffThreshold = 1 << 9,
    }
}
