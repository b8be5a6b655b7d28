using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.WCF;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Synergis.Util;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Workspace;
using System;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// Tile Widget Plugin implementation
    /// </summary>
    public sealed class SimplePtzWidgetBuilder : TileWidgetBuilder
    {
        #region TileWidgetPlugin overrides

        /// <summary>
        /// Gets the header
        /// </summary>
        public override string Header
        {
            get { return TLanguage.GetString(EpsilonFeatureResourceId.SimplePTZWidget); }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public override string Name
        {
            get { return "Ptz widget"; }
        }

        /// <summary>
        /// Gets the priority
        /// </summary>
        public override int Priority
        {
            get { return 14; }
        }

        /// <summary>
        /// Gets the unique id
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{E77E3785-6E1C-477C-AD64-EAB38F16D819}"); }
        }

        /// <summary>
        /// Creates the view
        /// </summary>
        /// <returns>The view</returns>
        public override IDashboardViewerView CreateView()
        {
            var view = new SimplePtzWidget();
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
            // Any content that is not video, including null, leaves the widget unsupported.
            var content = context.Content as IVideoContent;

            if (content != null)
            {
                // Camera Ptz and user got PTZ privilege
                var camera = Proxy.EntityManager.GetEntity<IBOCamera>(content.Camera);
                if (camera != null)
                {
                    // Sequences are excluded even when they report PTZ, so only a single PTZ
                    // camera qualifies.
                    isSupported = camera.IsPtz && !camera.IsSequence;
                    // Each later check can only clear the result, never set it. All three
                    // conditions must hold: a PTZ camera, the basic PTZ privilege, and the compact
                    // edition.
                    isSupported &= Proxy.SecurityManager.IsPrivilegeGranted(Synergis.Common.Enumerations.Privilege.BasicPtzOperations);
                    // On any other edition this widget is never offered, whatever the camera or
                    // privilege.
                    isSupported &= FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact;
                }
            }
            return isSupported;
        }
        #endregion
    }
}
