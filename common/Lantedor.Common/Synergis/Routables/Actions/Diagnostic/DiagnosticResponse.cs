using System.Collections.Generic;

namespace Lantedor.Synergis.Routables.Actions.Diagnostic
{
    /// <summary>The answer to a diagnosis of a role or an entity: its log items.</summary>
    public class DiagnosticResponse
    {
        public DiagnosticResponse()
        {
            LogItems = new List<DiagnosticLogItem>();
        }

        public List<DiagnosticLogItem> LogItems { get; private set; }
    }
}
