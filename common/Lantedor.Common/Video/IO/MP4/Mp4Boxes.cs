/*
 * Builds MP4 boxes in memory as finished byte arrays, so boxes nest by passing one box's bytes as
 * another's contents. Box computes the size from its parts, and FullBox prepends version and
 * flags. The named builders fill the fixed fields of the movie, track, media and sample
 * description boxes, and WriteUInt32 writes every number big-endian.
 */
using System;
using System.IO;
using System.Text;

namespace Lantedor.Video.IO.MP4
{
    /// <summary>
    /// Writes ISO base media (MP4) boxes: a box is its 32-bit size, its four-letter type and its
    /// content, big-endian. The video track carries JPEG pictures as MPEG-4 visual sample entries
    /// ('mp4v') whose decoder configuration names JPEG (object type 0x6C), at a 90 kHz time scale.
    /// </summary>
    public static class Mp4Boxes
    {
        public const uint TimeScale = 90000;

        /// <summary>
        /// The size counts the 8-byte header plus every part, so parts of 4 and 12 bytes give 24; a
        /// type shorter than four ASCII characters throws.
        /// </summary>
        public static byte[] Box(string type, params byte[][] contents)
        {
            var stream = new MemoryStream();
            var size = 8;
            foreach (var content in contents)
                size += content.Length;
            WriteUInt32(stream, (uint)size);
            stream.Write(Encoding.ASCII.GetBytes(type), 0, 4);
            foreach (var content in contents)
                stream.Write(content, 0, content.Length);
            return stream.ToArray();
        }

        /// <summary>A full box: version and flags first.</summary>
        public static byte[] FullBox(string type, byte version, uint flags, params byte[][] contents)
        {
            // Flags take three bytes, high byte first; bits above 24 are dropped.
            var header = new[] { version, (byte)(flags >> 16), (byte)(flags >> 8), (byte)flags };
            var all = new byte[contents.Length + 1][];
            all[0] = header;
            Array.Copy(contents, 0, all, 1, contents.Length);
            return Box(type, all);
        }

        public static byte[] UInt32s(params uint[] values)
        {
            var stream = new MemoryStream();
            foreach (var value in values)
                WriteUInt32(stream, value);
            return stream.ToArray();
        }

        /// <summary>
        /// High half first, matching the big-endian order of every field.
        /// </summary>
        public static byte[] UInt64(ulong value) => UInt32s((uint)(value >> 32), (uint)value);

        public static byte[] Bytes(params byte[] values) => values;

        public static byte[] Zeros(int count) => new byte[count];

        public static void WriteUInt32(Stream stream, uint value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        /// <summary>
        /// The unity transformation matrix that movie and track headers carry.
        /// </summary>
        private static readonly byte[] Matrix = UInt32s(0x00010000, 0, 0, 0, 0x00010000, 0, 0, 0, 0x40000000);

        /// <summary>
        /// The major brand, minor version 0x200, then the compatible brands, each four ASCII bytes.
        /// </summary>
        public static byte[] Ftyp(string majorBrand, params string[] compatible)
        {
            var brands = new MemoryStream();
            brands.Write(Encoding.ASCII.GetBytes(majorBrand), 0, 4);
            WriteUInt32(brands, 0x200);
            foreach (var brand in compatible)
                brands.Write(Encoding.ASCII.GetBytes(brand), 0, 4);
            return Box("ftyp", brands.ToArray());
        }

        /// <summary>
        /// Version 0 layout: zero creation and modification times, time scale, 32-bit duration,
        /// rate and volume 1.0, reserved bytes, matrix, zeros, next track id 2.
        /// </summary>
        public static byte[] Mvhd(ulong duration) => FullBox("mvhd", 0, 0,
            UInt32s(0, 0, TimeScale, (uint)duration, 0x00010000), Bytes(0x01, 0x00), Zeros(10), Matrix, Zeros(24), UInt32s(2));

        /// <summary>
        /// Flags 7 mark the track enabled, in movie and in preview; width and height are 16.16
        /// fixed point, hence the shift.
        /// </summary>
        public static byte[] Tkhd(ulong duration, int width, int height) => FullBox("tkhd", 0, 7,
            UInt32s(0, 0, 1, 0, (uint)duration), Zeros(8), UInt32s(0, 0), Matrix, UInt32s((uint)width << 16, (uint)height << 16));

        public static byte[] Mdhd(ulong duration) => FullBox("mdhd", 0, 0, UInt32s(0, 0, TimeScale, (uint)duration), Bytes(0x55, 0xC4, 0, 0));

        /// <summary>
        /// Handler type "vide" marks a video track; the name ends with a null byte.
        /// </summary>
        public static byte[] Hdlr() => FullBox("hdlr", 0, 0, UInt32s(0), Encoding.ASCII.GetBytes("vide"), Zeros(12), Encoding.ASCII.GetBytes("Video\0"));

        /// <summary>
        /// One data reference with flag 1, meaning the media sits in this same file.
        /// </summary>
        public static byte[] Dinf() => Box("dinf", FullBox("dref", 0, 0, UInt32s(1), FullBox("url ", 0, 1)));

        /// <summary>The sample description of JPEG pictures of the given size.</summary>
        public static byte[] Stsd(int width, int height)
        {
            // An ES descriptor (tag 3) with ES id 1, holding the decoder configuration (tag 4) and
            // the SL configuration (tag 6).
            var esDescriptor = Descriptor(0x03, Bytes(0, 1, 0),
                Descriptor(0x04, Bytes(0x6C, 0x11), Zeros(3), UInt32s(0, 0)),
                Descriptor(0x06, Bytes(0x02)));
            var esds = FullBox("esds", 0, 0, esDescriptor);
            var mp4v = Box("mp4v", Zeros(6), Bytes(0, 1), Zeros(16),
                Bytes((byte)(width >> 8), (byte)width, (byte)(height >> 8), (byte)height),
                UInt32s(0x00480000, 0x00480000, 0), Bytes(0, 1), Zeros(32), Bytes(0, 0x18, 0xFF, 0xFF), esds);
            return FullBox("stsd", 0, 0, UInt32s(1), mp4v);
        }

        /// <summary>
        /// The length is one byte taken from the content size: the SL descriptor gives tag 6,
        /// length 1, then its byte.
        /// </summary>
        private static byte[] Descriptor(byte tag, params byte[][] contents)
        {
            var body = new MemoryStream();
            foreach (var content in contents)
                body.Write(content, 0, content.Length);
            var stream = new MemoryStream();
            stream.WriteByte(tag);
            stream.WriteByte((byte)body.Length);
            body.WriteTo(stream);
            return stream.ToArray();
        }

        public static byte[] Concat(params byte[][] parts)
        {
            var stream = new MemoryStream();
            foreach (var part in parts)
                stream.Write(part, 0, part.Length);
            return stream.ToArray();
        }
    }
}
