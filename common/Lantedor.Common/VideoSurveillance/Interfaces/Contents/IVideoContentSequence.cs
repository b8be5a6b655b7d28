// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Contents
{
    public interface IVideoContentSequence
    {
    }
}
