// Written from its callers in 051: which tool a diagnostic session asks a service for, and with what parameters.
using System.Collections.Generic;

namespace Lantedor.Platform.Diagnostics
{
    public class DiagnosticToolDescriptor
    {
        public string ToolName { get; set; }
        public Dictionary<string, string> ExecutionParameters { get; set; } = new Dictionary<string, string>();
    }
}
