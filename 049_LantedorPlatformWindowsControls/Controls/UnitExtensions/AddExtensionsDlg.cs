using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.UnitExtensions.Model;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.UnitExtensions
{
    /// <summary>
    /// The dialog in which the user picks unit extensions of a unit type to add, the ones already
    /// supported left out. Its list is the Config Tool's; the dialog keeps what it was given and
    /// what is picked.
    /// </summary>
    public class AddExtensionsDlg : Window, IDisposable
    {
        public IWorkspace Workspace { get; private set; }
        public UnitType UnitType { get; private set; }
        public IList<Guid> ExcludedExtensions { get; private set; } = new List<Guid>();
        public List<ExtensionItem> SelectedExtensions { get; } = new List<ExtensionItem>();

        public void Initialize(IWorkspace workspace, UnitType unitType, IList<Guid> excludedExtensions)
        {
            Workspace = workspace;
            UnitType = unitType;
            ExcludedExtensions = excludedExtensions ?? new List<Guid>();
        }

        public void Dispose()
        {
        }
    }
}
