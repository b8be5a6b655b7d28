// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
    public interface IKeyboardProtocol
    {
    }
}
