// Written from its callers (MapFieldOfViewsMonitoring, the PTZ coordinates manager): a camera and the
// video encoder whose stream carries its PTZ position.
using System;

namespace Lantedor.Media.Ptz
{
    public struct CameraIdentity : IEquatable<CameraIdentity>
    {
        public CameraIdentity(Guid cameraId, Guid videoEncoderId)
        {
            CameraId = cameraId;
            VideoEncoderId = videoEncoderId;
        }

        public Guid CameraId { get; }

        public Guid VideoEncoderId { get; }

        public bool Equals(CameraIdentity other)
        {
            return CameraId == other.CameraId && VideoEncoderId == other.VideoEncoderId;
        }

        public override bool Equals(object obj)
        {
            return obj is CameraIdentity other && Equals(other);
        }

        public override int GetHashCode()
        {
            return CameraId.GetHashCode() * 397 ^ VideoEncoderId.GetHashCode();
        }
    }
}
