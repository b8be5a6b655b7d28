// Written from its subclasses in 054: a multi-value converter that needs the workspace.
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Subclasses supply only Convert. ConvertBack throws NotSupportedException, so a binding that
    /// uses a subclass works one way unless that subclass overrides ConvertBack.
    /// </summary>
    internal abstract class MultiWorkspaceConverter : IMultiValueConverter
    {
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Workspace stays null until Initialize runs, so a subclass's Convert that reads it needs
        /// Initialize first. An override should call this base method to keep Workspace set.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
