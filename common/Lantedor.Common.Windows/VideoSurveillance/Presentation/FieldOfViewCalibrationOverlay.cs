// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Presentation
{
    public class FieldOfViewCalibrationOverlay
    {
    }
}
