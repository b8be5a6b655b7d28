using System.Threading.Tasks;
using Lantedor.Media.Gateway.Controllers.Hubs;

namespace Lantedor.Media.Gateway.Controllers
{
    /// <summary>Tells the web client that asked for an export how it goes, over its SignalR connection.</summary>
    public class ExportNotificationClient
    {
        private readonly dynamic m_caller;

        /// <param name="caller">The client's connection, as the hub context gives it.</param>
        public ExportNotificationClient(object caller)
        {
            Guard.ArgumentNotNull(caller, nameof(caller));
            m_caller = caller;
        }

        public Task ReportProgressAsync(SignalREvent.ExportProgress progress)
        {
            return m_caller.receiveExportProgress(progress);
        }
    }
}
