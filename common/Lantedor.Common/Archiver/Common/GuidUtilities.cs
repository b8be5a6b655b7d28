// Written from its callers (051's backup queries and restore, 054's video file report): GUID
// rules of the archiver.
using System;
using System.Security.Cryptography;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Archiver.Common
{
    public static class GuidUtilities
    {
        /// <summary>The GUID of the camera's video encoder (the collection the archiver records it under).</summary>
        public static Guid ToVideoEncoderId(this Guid cameraId)
        {
            return CameraHelper.TransformEncoderGuid(cameraId, CameraHelper.VideoEncoderGuidTypes.VideoEncoder);
        }

        /// <summary>Another GUID that the given one always gives (its MD5 hash): the next candidate in a search for an unused GUID.</summary>
        public static Guid HashGuid(Guid guid)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(guid.ToByteArray()));
            }
        }
    }
}
