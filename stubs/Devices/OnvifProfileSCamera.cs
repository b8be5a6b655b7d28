// Stand-in for a Profile S camera as driver 016 sees one: the ONVIF device stand-in (OnvifDevice)
// whose profiles' PTZ configurations name the node's continuous velocity spaces, with 16 preset
// slots: Devices OnvifProfileSCamera PORT.
using System.Net;

namespace Devices
{
    public sealed class OnvifProfileSCamera : IDevice
    {
        public OnvifDevice Device { get; } = new OnvifDevice { ProfilePtzSpaces = true };

        public void SetCredentials(string user, string password)
        {
            Device.SetCredentials(user, password);
        }

        public void Start(IPAddress address, int[] ports)
        {
            Device.Start(address, ports);
        }

        public void Dispose()
        {
            Device.Dispose();
        }
    }
}
