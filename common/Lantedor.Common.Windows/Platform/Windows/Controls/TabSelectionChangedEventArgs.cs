// Written from its callers in 054 (the camera colour and motion detection pages fill the newly selected tab).
namespace Lantedor.Platform.Windows.Controls
{
    public class TabSelectionChangedEventArgs : System.EventArgs
    {
        public TabSelectionChangedEventArgs(ConfigurationTabItem item)
        {
            Item = item;
        }

        /// <summary>The tab selected; null when none is.</summary>
        public ConfigurationTabItem Item { get; }
    }
}
