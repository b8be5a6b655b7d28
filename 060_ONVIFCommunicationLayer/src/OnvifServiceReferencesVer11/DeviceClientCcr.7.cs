using System;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public partial class DeviceClientCcr : IDisposable
    {
    }
}
