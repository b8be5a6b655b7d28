using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Media.SequentialPlayback;
using Lantedor.Synergis.Common.Media.SequentialPlayback.CommonUI;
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
    public sealed class SequentialPlaybackWidgetPlugin : TileWidgetBuilder
    {
        #region TileWidgetPlugin overrides

        /// <summary>
        /// Gets the header
        /// </summary>
        public override string Header
        {
            get { return TLanguage.GetString(EpsilonFeatureResourceId.SequentialPlaybackWidget); }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public override string Name
        {
            get { return "Sequential playback widget"; }
        }

        /// <summary>
        /// Gets the unique id
        /// </summary>
        public override Guid UniqueId
        {
            get { return new Guid("{B85051D3-16F6-401D-9F14-9ED26DC0D6D4}"); }
        }

        /// <summary>
        /// Gets the priority
        /// </summary>
        public override int Priority
        {
            get { return 8; }
        }

        /// <summary>
        /// Creates the view
        /// </summary>
        /// <returns>The view</returns>
        public override IDashboardViewerView CreateView()
        {
            var view = new SequentialPlaybackWidget();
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
            // The null check stops a tile without a content group from throwing. Only the current
            // item of the group is tested, so support can change as the group advances.
            return context.ContentGroup != null && context.ContentGroup.Current is ISequentialPlaybackContent;
        }
        #endregion
    }
}
