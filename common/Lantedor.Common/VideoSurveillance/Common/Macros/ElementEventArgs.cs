// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Common.Macros
{
    public class ElementEventArgs : System.EventArgs
    {
    }
}
