/*
 * Tracks named health components, each holding diagnostic items keyed by context, and registers
 * each component in a process-wide static map when it is constructed. A component's overall status
 * is the worst result among its items. Constructing a component whose name is already registered
 * disposes the earlier one and stores the new one. Disposing a component removes it from the map
 * only while it is still the instance registered under its name.
 */
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.Diagnostics
{
    internal class HealthComponent : IDisposable
    {
        private readonly ConcurrentDictionary<string, DiagnosticLogItem> m_diagnosticItems;

        public IEnumerable<DiagnosticLogItem> DiagnosticItems => m_diagnosticItems.Values;

        public string Name { get; private set; }

        public HealthComponent(string name)
        {
            Name = name;

            m_diagnosticItems = new ConcurrentDictionary<string, DiagnosticLogItem>();
            // Registration comes last, after Name and the item map are set, so the monitor never
            // holds a component whose name or items are unset.
            HealthMonitor.Add(this);
        }

        public void AddDiagnostic (string context, DiagnosticLogItem diagnosticItem)
        {
            // A later item for the same context replaces the earlier one; the update lambda
            // ignores the stored value.
            m_diagnosticItems.AddOrUpdate(context, diagnosticItem, (ctxt, message) => diagnosticItem);
        }

        public bool Remove(string context)
        {
            return m_diagnosticItems.TryRemove(context, out var _);
        }
        
        public void Clear()
        {
            m_diagnosticItems.Clear();
        }

        /// <summary>
        /// Worked cases: Warning and Success give Warning; any Failure returns at once; an empty
        /// component gives Success.
        /// </summary>
        public Result GetGlobalStatus()
        {
            var globalStatus = Result.Success;

            foreach (var diagnosticItem in m_diagnosticItems.Values)
            {
                switch (diagnosticItem.Result)
                {
                    case Result.Failure:
                        return Result.Failure;
                    case Result.Warning:
                        globalStatus = Result.Warning;
                        break;
                }
            }

            return globalStatus;
        }

        public void Dispose()
        {
            HealthMonitor.Remove(this);
        }
    }

    internal static class HealthMonitor
    {
        private static readonly ConcurrentDictionary<string, HealthComponent> s_healthComponents;

        static HealthMonitor()
        {
            s_healthComponents = new ConcurrentDictionary<string, HealthComponent>();
        }

        public static void Add(HealthComponent component)
        {
            // On a name collision the previous component is disposed and the new one becomes the
            // value for that name.
            s_healthComponents.AddOrUpdate(component.Name, component, (name, previous) =>
            {
                previous.Dispose();
                return component;
            });
        }

        public static void Remove(HealthComponent component)
        {
            // Removal matches both name and instance, so disposing a component that was already
            // replaced leaves the newer one registered under the same name.
            ((ICollection<KeyValuePair<string, HealthComponent>>)s_healthComponents).Remove(
                new KeyValuePair<string, HealthComponent>(component.Name, component));
        }
    }
}
