/*
 * Context menu item for a map link that shows the linked entity's name and icon. Clicking it
 * raises NavigateToMap with the linked entity's Guid, and a subscriber performs the navigation.
 * The workspace is used during construction to initialize the name and icon converters and to
 * fetch the proxy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Linq;
using Lantedor.Platform.Common;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Converters;
using Image=System.Windows.Controls.Image;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    internal sealed class MapNavigateToLinkMenuItem : MenuItem
    {
        /// <summary>
        /// Event raised when user performs a double click on the map symbol.
        /// </summary>
        internal EventHandler<EventArgs<Guid>> NavigateToMap;

        private readonly Guid m_linkedEntityId;
        private readonly IMapInstance m_mapInstance;
        private readonly IDatastoreProxy m_proxy;
        private readonly EntityToNameConverter m_entityToNameConverter = new EntityToNameConverter();
        private readonly EntityToIconConverter m_entityToIconConverter = new EntityToIconConverter();


        public MapNavigateToLinkMenuItem(IWorkspace workspace, IMapInstance mapInstance, Guid linkedEntity)
        {
            // A null workspace, a null map instance or an empty Guid each fail fast with the same
            // ArgumentException.
            if (workspace == null || mapInstance == null || linkedEntity == Guid.Empty)
            {
                throw new ArgumentException("Link menu item has null input paramters");
            }

            Style = Application.Current.Resources[typeof(MenuItem)] as Style;
            m_mapInstance = mapInstance;
            m_linkedEntityId = linkedEntity;
            m_proxy = workspace.Proxy;
            // Both converters are initialized with the workspace before Convert is called. The
            // converted name is passed as a format argument to localized string 12130. A result
            // that is not a string becomes null through the as cast.
            m_entityToNameConverter.Initialize(workspace);
            m_entityToIconConverter.Initialize(workspace);
            Header = TLanguage.GetString(12130, m_entityToNameConverter.Convert(linkedEntity, null, null, null) as string);

            Image image = new Image();
            // With Width 16 and Stretch.None, the icon keeps its native scale inside a
            // 16-pixel-wide box.
            image.Source = m_entityToIconConverter.Convert(linkedEntity, null, null, null) as System.Windows.Media.ImageSource;
            image.Width = 16;
            image.Stretch = System.Windows.Media.Stretch.None;
            Icon = image;
        }


        /// <summary>
        /// Override OnClick event to perform actions on entering subscription mode.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            OnNavigateToMap(m_linkedEntityId);
        }

        private void OnNavigateToMap(Guid mapId)
        {
            // The null-conditional invoke reads the field once, so with no handler attached the
            // click does nothing.
            NavigateToMap?.Invoke(this, new EventArgs<Guid>(mapId));
        }
    }
}
