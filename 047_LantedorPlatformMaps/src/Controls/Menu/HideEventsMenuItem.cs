/*
 * Context menu item that toggles whether monitoring events are shown for one map object view. The
 * header text is chosen once at construction from the host's current hidden state. Each click
 * reads that state from the host again and calls ShowEvents or HideEvents to flip it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    /// <summary>
    /// Represent a menu item controlling monitoring event visibility.
    /// </summary>
    internal sealed class HideEventsMenuItem : MenuItem
    {
        private readonly IMapHost m_mapHost;
        private readonly IMapObjectView m_view;
        private readonly Guid m_entityId;

        public HideEventsMenuItem(IMapHost mapHost, IMapObjectView view, Guid entityId)
        {
            // Takes the application's implicit MenuItem style directly instead of registering a
            // style of its own.
            Style = Application.Current.Resources[typeof(MenuItem)] as Style;
            m_mapHost = mapHost;
            m_view = view;
            m_entityId = entityId;

            bool areEventsHidden = mapHost.AreEventsHidden(view);
            // Nothing updates the header after a click, so a newly built item is needed to show
            // the opposite text.
            Header = areEventsHidden ? TLanguage.GetString(12340) : TLanguage.GetString(12128);

            Image image = new Image();
            image.Source = ImageProvider.GetImageSource(Images.SmallImage.Hide);
            image.Width = 16;
            image.Stretch = Stretch.None;
            Icon = image;
        }

        ///<summary>
        /// Called when the menu item is clicked
        ///</summary>
        protected override void OnClick()
        {
            base.OnClick();
            // The toggle only runs when the entity id is not empty and the host is monitoring with
            // a Monitoring object. Otherwise the click does nothing. The state is read from the
            // host again here, not cached, so the toggle reflects changes made elsewhere.
            if (m_entityId != Guid.Empty && m_mapHost.IsMonitoring && m_mapHost.Monitoring != null)
            {

                if (m_mapHost.AreEventsHidden(m_view))
                {
                    m_mapHost.ShowEvents(m_view);
                }
                else
                {
                    m_mapHost.HideEvents(m_view);
                }
            }
        }
    }
}
