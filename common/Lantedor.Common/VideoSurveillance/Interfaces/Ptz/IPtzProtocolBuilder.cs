// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    public interface IPtzProtocolBuilder
    {
    }
}
