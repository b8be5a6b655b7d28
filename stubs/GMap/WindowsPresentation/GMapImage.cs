// Stand-in for GMap.NET's WPF tile image; it keeps the encoded bytes only.
namespace GMap.NET.WindowsPresentation
{
    public class GMapImage : PureImage
    {
    }
}
