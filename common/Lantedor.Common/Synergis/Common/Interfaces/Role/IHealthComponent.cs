using System.Collections.Generic;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Synergis.Common.Interfaces.Role
{
    /// <summary>A role's health: diagnostic items by context, which the role's diagnosis reports.</summary>
    public interface IHealthComponent
    {
        IDictionary<string, DiagnosticLogItem> DiagnosticItems { get; }

        /// <summary>Sets the item of the context, replacing an earlier one.</summary>
        void AddDiagnostic(string context, DiagnosticLogItem item);

        /// <summary>Removes the item of the context; false when there was none.</summary>
        bool SearchAndRemoveDiagnostic(string context);

        void Clear();
    }
}
