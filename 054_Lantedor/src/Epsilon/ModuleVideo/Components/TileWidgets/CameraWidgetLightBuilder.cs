using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.WCF;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Synergis.Util;
using Lantedor.Workspace;
using System;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// Tile Widget Plugin implementation
    /// </summary>
    public sealed class CameraWidgetLightBuilder : TileWidgetBuilder
    {
        #region TileWidgetPlugin overrides

        /// <summary>
        /// Gets the header
        /// </summary>
        public override string Header
        {
            get { return TLanguage.GetString(EpsilonFeatureResourceId.CameraWidgetLight); }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public override string Name
        {
            get { return "Camera widget light"; }
        }

        /// <summary>
        /// Gets the priority
        /// </summary>
        public override int Priority
        {
            get { return 10; }
        }

        /// <summary>
        /// Gets the unique id
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{1C1BA9A0-1E2F-4988-93A9-BE422A24C5D7}"); }
        }

        /// <summary>
        /// Creates the view
        /// </summary>
        /// <returns>The view</returns>
        public override IDashboardViewerView CreateView()
        {
            var view = new CameraWidgetLight();
            view.Initialize(Workspace);

            return view;
        }

        /// <summary>
        /// Determines whether the plugin is supported for the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>
        /// <c>true</c> if the plugin is supported, <c>false</c> otherwise
        /// </returns>
        public override bool IsSupported(ITilePluginContext context)
        {
            bool isSupported = false;
            // Non-video content, including null, makes this widget unsupported.
            var content = context.Content as IVideoContent;

            if (content != null)
            {
                // This is the inverse of normal video display. The light widget is offered only
                // when the tile cannot show video, so both never apply to the same content.
                isSupported = !content.CanDisplayVideo;
            }
            return isSupported;
        }
        #endregion
    }
}
