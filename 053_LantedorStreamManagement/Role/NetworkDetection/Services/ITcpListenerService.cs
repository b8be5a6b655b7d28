namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>Listens for the TCP test connections of its links.</summary>
    public interface ITcpListenerService : ITestListener
    {
    }
}
