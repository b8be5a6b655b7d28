// Written from its implementation and callers in 054 (QualityCalibrationService; the tile video viewers tell it when
// their player can or cannot have its quality lowered).
using Lantedor.Sentinel.Common.Interfaces.Video;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>Lowers the quality of the players it is told about while the processor is overloaded, and restores it.</summary>
    public interface IQualityCalibrationService
    {
        void NotifyComponentAvailabilityChange(IQualityDegradable degradable, bool isAvailable);
    }
}
