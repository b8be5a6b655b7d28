// Written from its callers (051's transfer state, 054's export and tiles): the GUIDs a camera's
// encoder is known by, each a reversible change of the camera's own GUID.
using System;

namespace Lantedor.Directory.Proxy.Helpers
{
    public static class CameraHelper
    {
        /// <summary>What a derived GUID names; other 16-bit values may be used as markers (051 uses 0xBABE).</summary>
        public enum VideoEncoderGuidTypes : ushort
        {
            VideoEncoder = 0,
            VideoNetworkSource = 1,
        }

        /// <summary>
        /// The GUID of the given kind derived from the camera's: its first two bytes XOR the kind,
        /// so the same call on the result gives the camera's GUID back; the video encoder is the
        /// camera's own GUID.
        /// </summary>
        public static Guid TransformEncoderGuid(Guid guid, VideoEncoderGuidTypes type = VideoEncoderGuidTypes.VideoEncoder)
        {
            var bytes = guid.ToByteArray();
            bytes[0] ^= (byte)((ushort)type & 0xFF);
            bytes[1] ^= (byte)((ushort)type >> 8);
            return new Guid(bytes);
        }
    }
}
