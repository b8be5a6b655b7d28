// Stand-in for a Dallabex recording server (driver 067 EvdeRix): the ONVIF stand-in (OnvifDevice)
// whose media profiles belong to two cameras, told apart by their video source token
// ("vs_" + the camera's MAC): Lobby (two profiles, H264 and JPEG, online) and Garage (one H264
// profile, offline by its Lastupdate value). WS-UsernameToken admin/admin.
using System.Net;

namespace Devices
{
    /// <summary>Devices EvdeRixServer PORT: the server's ONVIF services on 127.0.0.1:PORT.</summary>
    public sealed class EvdeRixServer : IDevice
    {
        public readonly OnvifDevice Onvif = new OnvifDevice();

        public EvdeRixServer()
        {
            Onvif.SetCredentials("admin", "admin");
            Onvif.Profiles.Clear();
            Onvif.Profiles.Add(new OnvifDevice.Profile { Token = "lobby_main", Name = "Lobby", SourceToken = "vs_001A2B3C4D5E", LastUpdate = 10 });
            Onvif.Profiles.Add(new OnvifDevice.Profile { Token = "lobby_sub", Name = "Lobby sub", SourceToken = "vs_001A2B3C4D5E", LastUpdate = 10,
                EncoderToken = "enc1", Encoding = "JPEG", Width = 640, Height = 360 });
            Onvif.Profiles.Add(new OnvifDevice.Profile { Token = "garage_main", Name = "Garage", SourceToken = "vs_001A2B3C4D5F", LastUpdate = 40000,
                EncoderToken = "enc2" });
        }

        public void Start(IPAddress address, int[] ports)
        {
            Onvif.Start(address, ports);
        }

        public void Dispose()
        {
            Onvif.Dispose();
        }
    }
}
