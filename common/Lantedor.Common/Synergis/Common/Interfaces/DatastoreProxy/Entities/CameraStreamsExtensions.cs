// Written from its callers (047's field-of-view monitoring, 054's video viewer and analog monitors): the streams of a
// camera on a network, for live use or for the use given.
using System;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class CameraStreamsExtensions
    {
        public static CameraStreams GetStreams(this IBOCamera camera, Guid networkId)
        {
            return camera.GetStreams(networkId, Lantedor.Media.StreamUsage.Live);
        }

        /// <summary>
        /// The streams of a camera on a network for a use named as 054 names it (Lantedor.Synergis.Common.Enumerations):
        /// the uses both enumerations name alike are passed on as they are, the others as live.
        /// </summary>
        public static CameraStreams GetStreams(this IBOCamera camera, Guid networkId, Lantedor.Synergis.Common.Enumerations.StreamUsage usage)
        {
            Lantedor.Media.StreamUsage mediaUsage;
            switch (usage)
            {
                case Lantedor.Synergis.Common.Enumerations.StreamUsage.Archiving:
                    mediaUsage = Lantedor.Media.StreamUsage.Archiving;
                    break;
                case Lantedor.Synergis.Common.Enumerations.StreamUsage.Export:
                    mediaUsage = Lantedor.Media.StreamUsage.Export;
                    break;
                case Lantedor.Synergis.Common.Enumerations.StreamUsage.LowResolution:
                    mediaUsage = Lantedor.Media.StreamUsage.LowRes;
                    break;
                case Lantedor.Synergis.Common.Enumerations.StreamUsage.HighResolution:
                    mediaUsage = Lantedor.Media.StreamUsage.HighRes;
                    break;
                default:
                    mediaUsage = Lantedor.Media.StreamUsage.Live;
                    break;
            }
            return camera.GetStreams(networkId, mediaUsage);
        }
    }
}
