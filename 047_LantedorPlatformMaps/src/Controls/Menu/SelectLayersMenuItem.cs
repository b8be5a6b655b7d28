/*
 * Context menu item that asks its MapHost to open the layer selection dialog when clicked. Its
 * static constructor derives a type style from "PianoGlassMenuItem" once and ignores any failure.
 * The instance constructor sets the localized header and layer icon.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    ///<summary>
    /// Context menu item to launch Layer selection dialog
    ///</summary>
    internal sealed class SelectLayersMenuItem : MenuItem
    {
        private readonly MapHost m_mapHost;

        static SelectLayersMenuItem()
        {
            try
            {
                Style dynamicListViewItemStyle = Application.Current.Resources["PianoGlassMenuItem"] as Style;
                if (dynamicListViewItemStyle != null)
                {
                    Style itemContainerControlStyle = new Style(typeof(SelectLayersMenuItem), dynamicListViewItemStyle);
                    Application.Current.Resources.Add(typeof(SelectLayersMenuItem), itemContainerControlStyle);
                }
            }
            catch
            {
                //ignore
            }
        }

        public SelectLayersMenuItem(MapHost mapHost)
        {
            m_mapHost = mapHost;
            Header = TLanguage.GetString(12125);
            Icon = ImageProvider.GetImageWPF(Images.SmallImage.IconLayer);
        }

        ///<summary>
        /// Called when the menu item is clicked
        ///</summary>
        protected override void OnClick()
        {
            base.OnClick();
            // The host is called after base.OnClick, so Click handlers run first. A null host
            // passed to the constructor would throw here.
            m_mapHost.ShowSelectLayersDialog();
        }
    }
}
