// Written from its callers in 049 (ConfigurationPage's commit). It lives in 049, not 050: a namespace Lantedor.Synergis.Windows.Data.Application seen from 050 would hide System.Windows.Application there.
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;

namespace Lantedor.Synergis.Windows.Data.Application
{
    /// <summary>What the configuration pages do when the Directory refuses an entity's configuration.</summary>
    public static class EntityConfigurationHelper
    {
        /// <summary>Tells the user why the Directory refused the change and brings the tab page that holds the edits back to the front.</summary>
        public static void HandleProxyException(DirectoryProxyException exception, IConfigurationTabPage tabPage)
        {
            string details = exception.InnerException != null ? exception.InnerException.Message : string.Empty;
            EmoMessageBox.Show(exception.Message, details, TLanguage.GetString(25), EmoMessageBoxImage.Error);
            if (tabPage != null)
            {
                tabPage.BringToFocus();
            }
        }
    }
}
