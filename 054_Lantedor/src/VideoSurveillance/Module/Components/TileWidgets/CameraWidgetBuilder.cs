using System;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Common.Enumerations.Tiles;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations.Tile;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Workspace;
using Lantedor.Platform.Resources;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    /// <summary>
    /// Builder of <see cref="CameraWidget"/>.
    /// </summary>
    public sealed class CameraWidgetBuilder : TileWidgetBuilder
    {
        #region Public Properties

        /// <summary>
        /// Gets the header of the view.
        /// </summary>
        public override String Header
        {
            get { return TLanguage.GetString(439); }
        }

        /// <summary>
        /// Gets the name of the builder.
        /// </summary>
        public override String Name
        {
            get { return @"Camera widget"; }
        }

        /// <summary>
        /// Gets the priority of the builder over others that are eligible for the same content.
        /// The higher the priority the better.
        /// </summary>
        public override Int32 Priority
        {
            // Wins over eligible builders with a lower priority for the same content.
            get { return 10; }
        }

        /// <summary>
        /// Gets a unique Guid for the builder.
        /// </summary>
        public override Guid UniqueId
        {
            // Fixed identifier of this builder; changing it makes the builder a different one to
            // anything that stored the old value.
            get { return new Guid(0x8D685904, 0xAC2A, 0x48B5, 0x88, 0xB3, 0xF0, 0x3C, 0x70, 0xCC, 0xDB, 0x48); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the view to display in the dashboard viewer.
        /// </summary>
        /// <returns>The view.</returns>
        public override IDashboardViewerView CreateView()
        {
            CameraWidget view = new CameraWidget();
            ((TilePluginBase)view).Initialize((IWorkspace)Workspace);
            return view;
        }

        /// <summary>
        /// Determines if the builder is capable of building the view to display the given content in the given location.
        /// </summary>
        /// <param name="context">The context in which to build to view.</param>
        /// <returns>Is supported.</returns>
        public override Boolean IsSupported(ITilePluginContext context)
        {
            Boolean isSupported = false;

            if (context.Content is IVideoContent content)
            {
                // Both conditions are required: content that cannot show video, or the compact
                // edition, falls back to other builders.
                isSupported = content.CanDisplayVideo && !FeatureAvailabilityManager.IsSecurityCenterCompact;
            }

            // Content that is not IVideoContent is never supported.
            return isSupported;
        }

        #endregion
    }
}
