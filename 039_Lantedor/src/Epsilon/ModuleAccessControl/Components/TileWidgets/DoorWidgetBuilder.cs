/*
 * Supplies the dashboard widget for doors and offers it only for tiles whose content can be
 * resolved to a door. FindAssociatedDoor tries the content's source as a door first. Otherwise it
 * takes a Guid from an event source, an entity content group, or the AccessPointGroupGuid field of
 * the current item, climbs from an access point to its parent group, and looks up a door under
 * that Guid. It is internal static so other code in the assembly can resolve a door from a content
 * group without a builder instance.
 */
using System;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Diagnostic;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Components.TileWidgets
{
    /// <summary>
    /// Door tile widget builder.
    /// </summary>
    public sealed class DoorWidgetBuilder : TileWidgetBuilder
    {
        /// <summary>
        /// Door header
        /// </summary>
        public override string Header => TLanguage.GetString(1026);

        /// <summary>
        ///     Name of the operation.
        /// </summary>
        public override string Name => "Door widget";

        /// <summary>
        /// Processing Priority
        /// </summary>
        public override int Priority => 9;

        /// <summary>
        /// Unique ID.
        /// </summary>
        public override Guid UniqueId => new Guid("{544BCA6B-8C82-40B2-8A8C-81824A4CEEDA}");

        /// <summary>
        /// Creates a new view for the widget builder.
        /// </summary>
        /// <returns></returns>
        public override IDashboardViewerView CreateView()
        {
            // The widget is initialized with the builder's workspace before it is handed to the
            // dashboard.
            var widget = new DoorWidget();
            widget.Initialize(Workspace);
            return widget;
        }

        /// <summary>
        /// Check if the tile item is supported by the widget builder.
        /// </summary>
        /// <param name="context">Context model to check against</param>
        /// <returns>True if the door content is supported, false otherwise</returns>
        public override bool IsSupported(ITilePluginContext context)
        {
            // A null proxy or null content group makes FindAssociatedDoor return null, so the
            // widget is reported as unsupported.
            return FindAssociatedDoor(Proxy, context.ContentGroup) != null;
        }

        internal static IBODoor FindAssociatedDoor(IDatastoreProxy proxy, ITileContentGroup contentGroup)
        {
            IBODoor door = null;
            if (proxy != null && contentGroup != null)
            {
                // A source content whose Source is already a door wins, and the fallback lookups
                // below are skipped.
                if (contentGroup is ISourceContent group)
                {
                    door = proxy.EntityManager.GetEntity<IBODoor>(group.Source);
                }

                if (door == null)
                {
                    var accessPointGroupGuid = Guid.Empty;
                    if (contentGroup is IEventContent eventGroup)
                    {
                        accessPointGroupGuid = eventGroup.Source;
                    }
                    else if (contentGroup is IEntityContentGroup entityGroup)
                    {
                        accessPointGroupGuid = entityGroup.EntityGuid;
                    }
                    else if (contentGroup.Current != null && contentGroup.Current.Contains("AccessPointGroupGuid"))
                    {
                        // The stored value is unboxed as a Guid, so it must hold a Guid.
                        accessPointGroupGuid = (Guid)contentGroup.Current["AccessPointGroupGuid"];
                    }

                    // Example: an event whose source is an access point resolves here. Its parent
                    // group Guid then replaces the value, and that Guid is used as the door's own
                    // Guid.
                    var accessPoint = proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGroupGuid);
                    if (accessPoint != null)
                    {
                        accessPointGroupGuid = accessPoint.GetParentAPG();
                    }

                    door = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroupGuid);
                }
            }
            return door;
        }
    }
}
