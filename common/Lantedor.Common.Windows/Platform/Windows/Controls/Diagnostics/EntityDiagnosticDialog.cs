// Written from its callers in 039 and 054 (EntityDiagnostic's dialog, shown and disposed by the caller).
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    /// <summary>A window that lists an entity's name, type and running state.</summary>
    public class EntityDiagnosticDialog : Window, IDisposable
    {
        public EntityDiagnosticDialog(IBOEntity entity)
        {
            Title = entity == null ? string.Empty : entity.Name;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock
            {
                Margin = new Thickness(8d),
                Text = entity == null ? string.Empty : entity.Name + Environment.NewLine + entity.Type + Environment.NewLine + entity.RunningState,
            };
        }

        public void Dispose()
        {
        }
    }
}
