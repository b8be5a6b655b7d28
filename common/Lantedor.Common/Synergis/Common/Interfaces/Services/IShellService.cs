// Written from its callers in 054 (the digital PTZ control opens the configuration application on a camera whose
// lens is not configured): the workspace's service that starts the platform's other applications. The client
// application that loads the modules hands it in; the example host registers none, so the call goes nowhere here.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IShellService
    {
        /// <summary>Starts the application with the command line arguments given.</summary>
        void StartApplication(ApplicationType application, string arguments);
    }
}
