using System;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.AccessControl.AccessManager.RoleEntity
{
    /// <summary>
    /// A diagnostic a subsystem of the role reports about itself; it joins the role's health until
    /// the role's service ends.
    /// </summary>
    public sealed class SubSystemHealthReport : IEquatable<SubSystemHealthReport>
    {
        public SubSystemHealthReport(string SubSystem, DiagnosticLogItem Item)
        {
            this.SubSystem = SubSystem;
            this.Item = Item;
        }

        /// <summary>The subsystem's name, the context of its diagnostic.</summary>
        public string SubSystem { get; }

        public DiagnosticLogItem Item { get; }

        public bool Equals(SubSystemHealthReport other)
        {
            return other != null && other.SubSystem == SubSystem && other.Item?.Result == Item?.Result
                && other.Item?.Message == Item?.Message && other.Item?.Details == Item?.Details;
        }

        public override bool Equals(object obj) => Equals(obj as SubSystemHealthReport);

        public override int GetHashCode() => (SubSystem ?? string.Empty).GetHashCode() ^ (Item?.Message ?? string.Empty).GetHashCode();
    }
}
