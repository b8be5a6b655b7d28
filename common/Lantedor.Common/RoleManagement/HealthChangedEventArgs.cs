using System;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.RoleManagement
{
    /// <summary>A role's health item set (Item) or cleared (Item null) under its context.</summary>
    public class HealthChangedEventArgs : EventArgs
    {
        public HealthChangedEventArgs(string context, DiagnosticLogItem item)
        {
            Context = context;
            Item = item;
        }

        public string Context { get; private set; }
        public DiagnosticLogItem Item { get; private set; }
    }
}
