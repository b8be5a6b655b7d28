/*
 * Supplies the event viewer for cardholder events. It follows the same pattern as the asset
 * builder, but creates a CardholderEventViewer and accepts AccessControlEventContent. The
 * component has fixed identity values. CreateView initializes the viewer with the component's
 * Workspace before returning it. The event-content overload of IsSupported is the only way this
 * plugin is selected, because the tile-context overload always declines.
 */
using System;
using Lantedor.Epsilon.ModuleAccessControl.Controls;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Factory that creates the EventViewer for Cardholder events.
    /// </summary>
    public sealed class CardholderEventViewerBuilder : ComponentBase, IEventViewerPlugin
    {
        #region Implementation of IComponent
        /// <inheritdoc />
        public override string Name
        {
            get { return "Cardholder event viewer builder"; }
        }

        /// <inheritdoc />
        public override Guid Type
        {
            get { return Lantedor.Synergis.Common.Interfaces.Components.Components.EventViewerPlugin; }
        }

        /// <inheritdoc />
        public int Priority
        {
            get { return 0; } //internal, priority is not important.
        }

        /// <inheritdoc />
        public override Guid UniqueId
        {
            // The Guid is parsed from a constant literal on each read, so the identifier never
            // changes between calls.
            get { return new Guid("722716E9-3345-46AD-B4D3-1297C42BC815"); }
        }

        #endregion

        #region Implementation of ITilePlugin<in IEventViewerView>
        /// <inheritdoc />
        public bool IsSupported(ITilePluginContext context)
        {
            // Declining every tile context leaves selection entirely to the event-content check
            // below.
            return false;
        }
        #endregion
        #region Implementation of IEventViewerPlugin
        /// <inheritdoc />
        public IEventViewerView CreateView()
        {
            var viewer = new CardholderEventViewer();
            // Binding to the workspace happens before the view leaves this method, so callers
            // never see an uninitialized viewer.
            viewer.Initialize(Workspace);
            return viewer;
        }

        /// <inheritdoc />
        public bool IsSupported(IEventContent content)
        {
            // Null content fails the is test and is declined without an exception.
            return content is AccessControlEventContent;
        }
        #endregion
    }
}
