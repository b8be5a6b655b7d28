/*
 * Context menu item that asks its MapHost to show the advanced settings dialog when clicked. A
 * static constructor registers an implicit style for this type, derived from the application's
 * "PianoGlassMenuItem" resource. The instance constructor sets the localized header and icon.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    ///<summary>
    /// Context menu item to launch the advanced settings dialog
    ///</summary>
    internal sealed class AdvancedSettingsMenuItem : MenuItem
    {
        private readonly MapHost m_mapHost;

        /// <summary>
        /// Runs once before the type is first used. If the base style resource is absent, nothing
        /// is registered, and any exception is swallowed so the item keeps the default MenuItem
        /// look.
        /// </summary>
        static AdvancedSettingsMenuItem()
        {
            try
            {
                Style dynamicListViewItemStyle = Application.Current.Resources["PianoGlassMenuItem"] as Style;
                if (dynamicListViewItemStyle != null)
                {
                    Style itemContainerControlStyle = new Style(typeof(AdvancedSettingsMenuItem), dynamicListViewItemStyle);
                    Application.Current.Resources.Add(typeof(AdvancedSettingsMenuItem), itemContainerControlStyle);
                }
            }
            catch
            {
                //ignore
            }
        }

        #region Constructor

        public AdvancedSettingsMenuItem(MapHost mapHost)
        {
            m_mapHost = mapHost;
            Header = TLanguage.GetString(5402);
            Icon = ImageProvider.GetImageWPF(Images.SmallImage.Advanced);
        }
        #endregion

        ///<summary>
        /// Called when the menu item is clicked
        ///</summary>
        protected override void OnClick()
        {
            base.OnClick();
            // base.OnClick runs first, so Click handlers fire before the dialog opens. m_mapHost
            // is not checked, so a null host passed to the constructor throws here.
            m_mapHost.ShowAdvancedSettingsDialog();

        }
    }
}
