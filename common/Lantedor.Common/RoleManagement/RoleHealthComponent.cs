/*
 * Keeps a role's diagnostic items keyed by context and raises HealthChanged after each add,
 * removal or clear. The dictionary is locked only while it is changed or copied. Events are raised
 * after the lock is released, so handlers run without it.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Role;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.RoleManagement
{
    /// <summary>A role's health items; each change is told to the host through <see cref="HealthChanged"/>.</summary>
    public class RoleHealthComponent : IHealthComponent
    {
        private readonly Dictionary<string, DiagnosticLogItem> m_items = new Dictionary<string, DiagnosticLogItem>();

        /// <summary>Raised with the context and its new item, or null when the item was removed.</summary>
        public event EventHandler<HealthChangedEventArgs> HealthChanged;

        public IDictionary<string, DiagnosticLogItem> DiagnosticItems
        {
            // Returns a copy; changing it does not affect the component.
            get { lock (m_items) return new Dictionary<string, DiagnosticLogItem>(m_items); }
        }

        public void AddDiagnostic(string context, DiagnosticLogItem item)
        {
            Guard.ArgumentNotNull(context, nameof(context));
            // Adding under an existing context replaces its item, and the event is raised in both
            // cases.
            lock (m_items)
                m_items[context] = item;
            HealthChanged?.Invoke(this, new HealthChangedEventArgs(context, item));
        }

        public bool SearchAndRemoveDiagnostic(string context)
        {
            lock (m_items)
            {
                // A null or unknown context returns false and raises no event.
                if (context == null || !m_items.Remove(context))
                    return false;
            }
            HealthChanged?.Invoke(this, new HealthChangedEventArgs(context, null));
            return true;
        }

        public void Clear()
        {
            List<string> contexts;
            lock (m_items)
            {
                // The keys are copied before clearing so that every removed context can be
                // reported, with one event per context.
                contexts = new List<string>(m_items.Keys);
                m_items.Clear();
            }
            foreach (var context in contexts)
                HealthChanged?.Invoke(this, new HealthChangedEventArgs(context, null));
        }
    }
}
