/*
 * Managed copy of the Windows BITMAPINFOHEADER. Sequential layout with Pack = 1 places nine ints
 * and two shorts with no padding, 40 bytes in all, for marshalling.
 */
using System.Runtime.InteropServices;

namespace GarvoNo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;
    }
}
