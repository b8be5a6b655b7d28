/*
 * Context-menu entry that starts a smart click at the map location where the menu was opened,
 * using the map and views of the owning MapHost.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.ContextualActions;
using Lantedor.Platform.Maps.Logic.SmartClick;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    internal sealed class SmartClickMenuItem : MenuItem
    {
        #region Fields

        private readonly MapContextualActionContext m_context;
        private readonly IWorkspace m_workspace;
        private readonly MapHost m_mapHost;

        #endregion

        #region Constructors

        public SmartClickMenuItem(MapHost mapHost, MapContextualActionContext context, IWorkspace workspace)
        {
            Header = TLanguage.GetString(12126);
            m_context = context;
            m_mapHost = mapHost;
            m_workspace = workspace;
            var image = (Image)ImageProvider.GetImageWPF(Images.SmallImage.SmartClick);
            Icon = image;
            Icon = image ?? null;
        }

        #endregion
        #region methods

        /// <summary>
        /// base.OnClick runs first, so the normal Click handling still happens when the builder
        /// service is missing and the smart click is skipped.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            //Execute ONLY if Map Object Builder service is available
            if (m_workspace.Services.Get<IMapObjectBuilderService>() != null)
            {
                // The context's coordinate becomes a SmartClickPosition, and the map entity is
                // fetched by the context's MapId. Both are then passed to SmartClickHandler with
                // the host's current views and map engine.
                var smartClickPosition = new SmartClickPosition(m_context.Location.Latitude, m_context.Location.Longitude);
                var map = m_workspace.Proxy.EntityManager.GetEntity<IBOMap>(m_context.MapId);
                SmartClickHandler.OnSmartClick(m_workspace, m_mapHost.GetViews(), smartClickPosition, map, m_mapHost.MapEngine);
            }
        }

        #endregion
    }
}
