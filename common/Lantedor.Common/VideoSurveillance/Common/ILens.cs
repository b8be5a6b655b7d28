// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Common
{
    public interface ILens
    {
    }
}
