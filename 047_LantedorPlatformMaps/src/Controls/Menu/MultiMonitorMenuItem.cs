/*
 * Context menu item that switches a map page between single and multi monitor mode. Refresh sets
 * the header and icon from the page's current IsMultiMonitor value and collapses the item when
 * there is no page. The constructor calls Refresh once. OnClick only flips the flag, so Refresh
 * must be called again for the header and icon to match the new mode. A static constructor
 * registers the shared style based on "PianoGlassMenuItem".
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    ///<summary>
    /// Context menu item to switch between single and multi monitor mode
    ///</summary>
    internal sealed class MultiMonitorMenuItem : MenuItem
    {
        private readonly IMapPage m_mapPage;

        static MultiMonitorMenuItem()
        {
            try
            {
                Style dynamicListViewItemStyle = Application.Current.Resources["PianoGlassMenuItem"] as Style;
                if (dynamicListViewItemStyle != null)
                {
                    Style itemContainerControlStyle = new Style(typeof(MultiMonitorMenuItem), dynamicListViewItemStyle);
                    Application.Current.Resources.Add(typeof(MultiMonitorMenuItem), itemContainerControlStyle);
                }
            }
            catch
            {
                //ignore
            }
        }

        #region Constructor

        public MultiMonitorMenuItem(IMapPage mapPage)
        {
            m_mapPage = mapPage;
            Refresh();
        }
        #endregion

        /// <summary>
        /// For example, with IsMultiMonitor true the header uses string 12123 and the multi-monitor
        /// icon, and with false it uses 12124 and the single-monitor icon. With a null page the
        /// item is collapsed and takes no layout space.
        /// </summary>
        public void Refresh()
        {
            if (m_mapPage != null)
            {
                if (m_mapPage.IsMultiMonitor)
                {
                    Header = TLanguage.GetString(12123);
                    Icon = ImageProvider.GetImageWPF(Images.SmallImage.MapMultiMonitor);
                }
                else
                {
                    Header = TLanguage.GetString(12124);
                    Icon = ImageProvider.GetImageWPF(Images.SmallImage.MapSingleMonitor);
                }
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }
        ///<summary>
        /// Called when the menu item is clicked
        ///</summary>
        protected override void OnClick()
        {
            base.OnClick();
            // With a null page the click is a no-op, which matches the collapsed state that
            // Refresh sets.
            if (m_mapPage != null)
            {
                m_mapPage.IsMultiMonitor = !m_mapPage.IsMultiMonitor;
            }
        }
    }
}
