namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>Opens the TCP test connections of its links.</summary>
    public interface ITcpSenderService : ITestSender
    {
    }
}
