using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.CustomFields.Editor
{
    /// <summary>The custom fields of an entity being created or edited, for the user to fill.</summary>
    public class CustomFieldsEditorView : UserControl, IDisposable
    {
        public IWorkspace Workspace { get; private set; }

        public bool IsReadOnly { get; private set; }

        public void Initialize(IWorkspace workspace, bool isReadOnly)
        {
            Workspace = workspace;
            IsReadOnly = isReadOnly;
        }

        public void Dispose()
        {
            Workspace = null;
        }
    }
}
