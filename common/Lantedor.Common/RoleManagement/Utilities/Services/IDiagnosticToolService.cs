// Written from its callers in 051: a service that runs diagnostic tools for the diagnostic domain.
using System;
using Lantedor.Platform.Diagnostics;

namespace Lantedor.RoleManagement.Utilities.Services
{
    public interface IDiagnosticToolService
    {
        string DiagnosticToolId { get; }
        string DiagnosticToolName { get; }
        string DiagnosticToolDescription { get; }
        event EventHandler<DiagnosticToolCompletedEventArgs> Completed;
        event EventHandler<DiagnosticToolProgressEventArgs> ProgressUpdated;
        void Initialize(DiagnosticToolDescriptor toolDescriptor, string sessionId, string outputFolder);
        void Start(string sessionId);
        void Stop(string sessionId, bool userCancellation);
    }
}
