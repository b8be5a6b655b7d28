namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>A test service that sends the test traffic of its links.</summary>
    public interface ITestSender : INetworkDetectionService
    {
    }
}
