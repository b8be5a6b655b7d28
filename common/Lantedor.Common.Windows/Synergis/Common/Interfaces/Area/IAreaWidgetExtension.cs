// Written from its callers in 039 and 043 (the door and intrusion commands shown in an area's tile widget).
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Common.Interfaces.Area
{
    /// <summary>A part of an area's tile widget that a module adds, ordered by priority.</summary>
    public interface IAreaWidgetExtension
    {
        Guid Id { get; }

        int Priority { get; }

        UIElement View { get; }

        void Initialize(IWorkspace workspace);
    }
}
