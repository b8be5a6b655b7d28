// Written from its callers in 054 (the simple cameras page and the unit's web page contextual action open a unit's
// web page in it; both name it through the platform controls' namespace).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A window showing a web page (a unit's own configuration pages).</summary>
    public class WebBrowserDlg : Window, IDisposable
    {
        private readonly WebBrowser m_browser = new WebBrowser();

        public WebBrowserDlg()
        {
            Content = m_browser;
        }

        /// <summary>Shows the page at the address until the window is closed.</summary>
        public bool? ShowDialog(System.Windows.Forms.IWin32Window owner, string url)
        {
            if (owner != null)
                new System.Windows.Interop.WindowInteropHelper(this).Owner = owner.Handle;
            Title = url;
            m_browser.Navigate(new Uri(url));
            return ShowDialog();
        }

        public void Dispose()
        {
            m_browser.Dispose();
        }
    }
}
