// Stand-in for GMap.NET's image proxy: wraps encoded tile bytes; the map control decodes them.
namespace GMap.NET.WindowsPresentation
{
    using System.IO;

    public class GMapImageProxy
    {
        public static readonly GMapImageProxy Instance = new GMapImageProxy();

        /// <summary>Null for no bytes, else an image holding a copy of them.</summary>
        public PureImage FromArray(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            return new GMapImage { Data = new MemoryStream((byte[])data.Clone(), false) };
        }
    }
}
