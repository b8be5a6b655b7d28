using Lantedor.Epsilon.Common.Interfaces.Engine;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Plugins.Common.Tile.Pages;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Module.Components.TileWidgets;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    /// <summary>
    /// Simple widget camera builder
    /// </summary>
    public sealed class SimpleCameraWidgetBuilder : TileWidgetBuilder
    {
        #region Public properties
        /// <summary>
        /// Gets the widget name to display in Add widget dialog
        /// </summary>
        /// <value>The widget name</value>
        public override string Header => "Simple Camera";

        /// <summary>
        /// Gets the name of the widget
        /// </summary>
        /// <value>The name widget</value>
        public override string Name => "Simple Camera widget";

        /// <summary>
        /// Gets the widget builder priority (higher values appear first on the "Add widget" dialog when multiple widget builders can handle a given contexnt)
        /// </summary>
        /// <value>10</value>
        public override int Priority => 10;

        /// <summary>
        /// Gets a unique value Guid for tile widget
        /// </summary>
        /// <value>the Guid</value>
        public override Guid UniqueId => new Guid("{22E0A115-08DB-42B0-A49A-4E1DC2278389}");
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Creates the widget view which will be fired by the Add Widget Dialog
        /// spawning a new widget with its attached view inside the add widget dialog
        /// </summary>
        /// <returns>The instance of the widget which is a dashboard view.</returns>
        public override IDashboardViewerView CreateView()
        {
            // The view is given the workspace before it is returned to the Add Widget dialog.
            var view = new SimpleCameraWidget();

            view.Initialize((Lantedor.Workspace.IWorkspace)Workspace);

            return view;
        }

        /// <summary>
        /// Determines if the Plugin can handle a specific plugin context, used when a user navigate
        /// a content with his left click to view all available tile plugin
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>
        /// true if the plugin can handle this plugin context
        /// </returns>
        public override bool IsSupported(ITilePluginContext context)
        {
            // The widget is offered only for video content that can display video, and only when
            // the compact feature flag is set.
            bool isVideogGraphLevelContent = false;
            // Any content that does not implement IVideoContent is not supported.
            var videoContent = context.Content as IVideoContent;
            if (videoContent != null)
            {
                isVideogGraphLevelContent = videoContent.CanDisplayVideo && FeatureAvailabilityManager.IsSecurityCenterCompact;
            }

            return isVideogGraphLevelContent;
        }
        #endregion Public methods
    }
}
