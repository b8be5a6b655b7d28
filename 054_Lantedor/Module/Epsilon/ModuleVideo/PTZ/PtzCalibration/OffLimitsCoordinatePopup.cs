// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    public class OffLimitsCoordinatePopup
    {
    }
}
