// Written from its callers in 051: one run (session) of a diagnostic tool.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Diagnostics;

namespace Lantedor.Diagnostics
{
    public interface IDiagnosticTool
    {
        string SessionId { get; }
        event EventHandler<DiagnosticToolCompletedEventArgs> Completed;
        event EventHandler<DiagnosticToolProgressEventArgs> ProgressUpdated;
        void Initialize(string sessionId, Dictionary<string, string> executionParameters, string outputFolder);
        void Start();
        void Stop(bool userCancellation);
    }
}
