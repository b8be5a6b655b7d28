// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class ConversionStartedEventArgs : System.EventArgs
    {
    }
}
