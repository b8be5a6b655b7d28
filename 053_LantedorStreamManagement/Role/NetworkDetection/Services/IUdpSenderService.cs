namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>Sends the UDP test datagrams of its links.</summary>
    public interface IUdpSenderService : ITestSender
    {
    }
}
