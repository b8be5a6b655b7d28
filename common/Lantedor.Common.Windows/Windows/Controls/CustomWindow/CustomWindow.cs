using System;
using System.Windows;

namespace Lantedor.Windows.Controls.CustomWindow
{
    /// <summary>The platform's dialog window: a window that releases what it holds when it is disposed.</summary>
    public class CustomWindow : Window, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases what the dialog holds (its subscriptions, its controls).</summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
