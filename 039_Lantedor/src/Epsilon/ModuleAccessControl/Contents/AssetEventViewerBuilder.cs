/*
 * Supplies the event viewer for asset events. The component reports fixed identity values through
 * Name, Type and UniqueId. CreateView builds an AssetEventViewer and ties it to the component's
 * Workspace before returning it. Of the two IsSupported overloads, only the event-content check
 * can accept anything: it matches AssetEventContent. The tile-context check declines every
 * context.
 */
using System;
using Lantedor.Epsilon.ModuleAccessControl.Controls;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Factory that creates the EventViewer for Asset events.
    /// </summary>
    public sealed class AssetEventViewerBuilder : ComponentBase, IEventViewerPlugin
    {
        #region Implementation of IComponent

        /// <inheritdoc />
        public override string Name
        {
            get { return "Asset event viewer builder"; }
        }

        /// <inheritdoc />
        public int Priority
        {
            get { return 0; } //internal, priority is not important.
        }

        /// <inheritdoc />
        public override Guid Type
        {
            get { return Lantedor.Synergis.Common.Interfaces.Components.Components.EventViewerPlugin; }
        }

        /// <inheritdoc />
        public override Guid UniqueId
        {
            // A new Guid is parsed on each read, but always from the same literal, so callers get
            // an identical identifier every time.
            get { return new Guid("6B41FAE7-E6E6-4D27-AE6F-2766565FE7D1"); }
        }
        
        #endregion

        #region Implementation of IEventViewerPlugin

        /// <inheritdoc />
        public IEventViewerView CreateView()
        {
            var viewer = new AssetEventViewer();
            // Initialize runs before the viewer is returned, so callers receive a view already
            // bound to this workspace.
            viewer.Initialize(Workspace);
            return viewer;
        }
        
        /// <inheritdoc />
        public bool IsSupported(IEventContent content)
        {
            // The is test yields false for null content, so a null argument is declined rather
            // than throwing.
            return content is AssetEventContent;
        }
        #endregion

        #region Implementation of ITilePlugin<in IEventViewerView>
        /// <inheritdoc />
        public bool IsSupported(ITilePluginContext context)
        {
            // Every tile context is declined, so this plugin is chosen only through the
            // event-content overload.
            return false;
        }
        #endregion
    }
}
