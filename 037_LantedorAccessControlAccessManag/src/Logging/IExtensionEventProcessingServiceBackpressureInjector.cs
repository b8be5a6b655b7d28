using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager.Logging
{
    /// <summary>
    /// Lets the processing of extension events wait for the messages sent before a point: a
    /// cookie marks the point, and the wait completes once the messages before it are done.
    /// </summary>
    public interface IExtensionEventProcessingServiceBackpressureInjector
    {
        Task<int> GetCookieAsync();

        Task WaitForMessagesCompletedAsync(int cookie);
    }
}
