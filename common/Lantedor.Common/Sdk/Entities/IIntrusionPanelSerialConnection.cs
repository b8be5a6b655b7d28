using Lantedor.IntrusionDetection;

namespace Lantedor.Sdk.Entities
{
    /// <summary>A panel reached on a serial port, or a serial server at ip:port.</summary>
    public interface IIntrusionPanelSerialConnection : IIntrusionPanelConnection
    {
        string Port { get; set; }
    }
}
