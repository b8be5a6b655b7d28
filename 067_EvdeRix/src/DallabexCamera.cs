/*
 * Holds one camera behind the server: its identity, connection parameters, profiles, streaming
 * capabilities and media service, with IsOnline derived anew from the profiles' last-update value
 * on each read.
 */
using System;
using OnvifServicesLatest;
using ONVIFCommunicationLayer.Media;
using UnitDriverCommon;

namespace EvdeRix
{
    public class DallabexCamera
    {
        public string Name { get; set; }
        public ConnectParams ConnectParams { get; set; }
        public Guid Guid { get; set; }
        public string Token { get; set; }
        public Profile[] Profiles { get; set; }
        public RealTimeStreamingCapabilities StreamingCapabilities { get; set; }
        public MediaClientCcr MediaService { get; set; }

        public bool IsOnline => DallabexHelpers.IsCameraOnline(Profiles);
    }
}
