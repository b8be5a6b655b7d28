// Written from its callers in 054 (the camera widgets' "go to specific time"): a window holding the quick archive
// browser, kept open beside the workspace.
using System;
using System.Windows;
using Lantedor.VideoSurveillance.Windows.Controls.Archives;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    public partial class QuickBrowserDlg : System.Windows.Window, IDisposable
    {
        public QuickBrowserDlg()
        {
            Content = Browser;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>The browser the window shows.</summary>
        public QuickArchiveBrowser Browser { get; } = new QuickArchiveBrowser();

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Browser.Initialize(workspace);
        }

        /// <summary>Centres the window on its owner, or on the primary screen when it has none.</summary>
        public void CenterInOwnerScreen()
        {
            if (Owner != null)
            {
                Left = Owner.Left + (Owner.ActualWidth - ActualWidth) / 2;
                Top = Owner.Top + (Owner.ActualHeight - ActualHeight) / 2;
            }
            else
            {
                Left = (SystemParameters.PrimaryScreenWidth - ActualWidth) / 2;
                Top = (SystemParameters.PrimaryScreenHeight - ActualHeight) / 2;
            }
        }

        public void Dispose()
        {
            Browser.Dispose();
            Close();
        }
    }
}
