using System;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo
{
    /// <summary>The protocols a controller's web setup enables; the names are its settings' names.</summary>
    [Flags]
    public enum CommunicationProtocols
    {
        None = 0,
        Telnet = 1,
        Ftp = 2,
        Ssh = 4,
        Http = 8,
    }
}
