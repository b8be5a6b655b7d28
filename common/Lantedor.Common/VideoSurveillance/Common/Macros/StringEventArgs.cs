// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Common.Macros
{
    public class StringEventArgs : System.EventArgs
    {
    }
}
