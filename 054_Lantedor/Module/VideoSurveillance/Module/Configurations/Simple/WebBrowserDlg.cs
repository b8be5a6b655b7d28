// Written from its callers in 054 (the simple cameras page opens a unit's web page in it).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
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
        public bool? ShowDialog(Window owner, string url)
        {
            Owner = owner;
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
