// Written from its callers in 054 (QualityCalibrationService lowers and restores the quality of the tiles' players).
namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    /// <summary>A component whose quality can be lowered to spare the processor.</summary>
    public interface IQualityDegradable
    {
        string Name { get; }

        bool IsQualityDegraded { get; }

        void DegradeQuality();

        void RestoreQuality();
    }
}
