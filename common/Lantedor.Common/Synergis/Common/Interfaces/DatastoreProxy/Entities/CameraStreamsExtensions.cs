// Written from its callers (047's field-of-view monitoring, 054's video viewer and analog monitors): the streams of a
// camera on a network, for live use.
using System;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class CameraStreamsExtensions
    {
        public static CameraStreams GetStreams(this IBOCamera camera, Guid networkId)
        {
            return camera.GetStreams(networkId, Lantedor.Synergis.Common.Enumerations.StreamUsage.Live);
        }
    }
}
