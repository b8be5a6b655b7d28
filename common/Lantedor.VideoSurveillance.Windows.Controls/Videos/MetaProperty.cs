// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Windows.Controls.Videos
{
    public enum MetaProperty
    {
    }
}
