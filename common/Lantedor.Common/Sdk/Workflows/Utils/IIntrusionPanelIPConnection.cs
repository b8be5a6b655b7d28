/*
 * Adds an IP address and a port, both kept as strings, to an intrusion panel connection.
 */
using Lantedor.IntrusionDetection;

namespace Lantedor.Sdk.Workflows.Utils
{
    /// <summary>A panel reached over IP.</summary>
    public interface IIntrusionPanelIPConnection : IIntrusionPanelConnection
    {
        string IP { get; set; }
        string Port { get; set; }
    }
}
