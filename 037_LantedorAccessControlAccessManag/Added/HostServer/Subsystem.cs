
namespace Lantedor.AccessControl.AccessManager.HostServer
{
    /// <summary>The Access Manager's host-server subsystem: the services through which the role's units are commanded.</summary>
    public class Subsystem
    {
    }
}
