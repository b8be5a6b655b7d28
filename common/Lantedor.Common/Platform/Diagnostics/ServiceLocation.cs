// Written from its callers in 037 (where the server's diagnostic service is published).
namespace Lantedor.Platform.Diagnostics
{
    /// <summary>The service domain and id under which a server publishes its diagnostic service.</summary>
    public static class ServiceLocation
    {
        public const string DiagnosticsDomainId = "Diagnostics";
        public const string ServerDiagnosticServiceId = "ServerDiagnosticService";
    }
}
