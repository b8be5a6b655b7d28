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

        /// <summary>
        /// Whether the GUID has the form the unit drivers give a video unit's root
        /// (00000000-0000-0000-&lt;disambiguator&gt;-&lt;identifier&gt;: the first eight bytes zero, the rest not all zero).
        /// </summary>
        public static bool IsVideoUnitGuid(Guid guid)
        {
            var bytes = guid.ToByteArray();
            for (int i = 0; i < 8; i++)
            {
                if (bytes[i] != 0)
                {
                    return false;
                }
            }
            return guid != Guid.Empty;
        }
    }
}
