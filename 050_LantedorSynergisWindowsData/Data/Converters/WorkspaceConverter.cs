// Written from its callers in 048 (Tile hands the converters of its resources the workspace) and 054.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>A value converter that needs the workspace (to read entities, options, ...).</summary>
    public abstract class WorkspaceConverter : IValueConverter
    {
        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Gives the converter the workspace with its Directory connection (what 054's converters take).</summary>
        public virtual void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Initialize((Lantedor.Workspace.IWorkspace)workspace);
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>The workspace's Directory connection (054's entity image converter); null without one.</summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;
    }
}
