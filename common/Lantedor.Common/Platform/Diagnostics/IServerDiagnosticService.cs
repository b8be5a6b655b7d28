// Written from its callers in 037 (a role registers its diagnostic tool with the server's diagnostics domain).
namespace Lantedor.Platform.Diagnostics
{
    /// <summary>The server's diagnostic service: the diagnostic tools that the server's roles offer.</summary>
    public interface IServerDiagnosticService
    {
        /// <summary>Registers the tool that the service at the URI runs.</summary>
        void AddDiagnosticTool(string serviceUri, string toolId, string toolName, string toolDescription);
    }
}
