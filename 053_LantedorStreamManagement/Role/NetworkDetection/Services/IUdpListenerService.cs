namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>Listens for the UDP test datagrams of its links.</summary>
    public interface IUdpListenerService : ITestListener
    {
    }
}
