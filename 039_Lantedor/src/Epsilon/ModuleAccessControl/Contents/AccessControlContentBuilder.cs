using Lantedor.AccessControl.Routables.Events;
using Lantedor.Epsilon.Common.Interfaces.Extensibility;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Content Builder for the module Access Control.
    /// </summary>
    [Export(typeof(IContentBuilderExtension))]
    public sealed class AccessControlContentBuilder : ContentBuilderExtensionBase
    {
        /// <summary>
        /// Gets the content types for which this builder is available.
        /// </summary>
        public override ContentTypes ContentTypes
        {
            get
            {
                return (ContentTypes.Default | ContentTypes.ID);
            }
        }

        /// <summary>
        /// The order at which this builder is available.
        /// </summary>
        public override int Priority
        {
            get
            {
                // Lower than the asset builder's priority of 75 in this module.
                return 10;
            }
        }

        /// <summary>
        /// Gets the object type from its String type name or return null if not found and it should not be found.
        /// </summary>
        public override Type GetObjectType(string objectTypeName)
        {
            Type objectType;

            // Only this one type name is resolved here; any other name is passed to the base
            // class.
            if (objectTypeName == "AccessControlEventContent")
            {
                objectType = typeof(AccessControlEventContent);
            }
            else
            {
                objectType = base.GetObjectType(objectTypeName);
            }

            return objectType;
        }

        /// <summary>
        /// Determines if the Event is part of the ones supported by the Access Control Module.
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        public static bool IsSupportedEvent(EventType eventType)
        {
            // Event types are matched by their numeric values rather than by named members; an
            // event type missing from this list never gets a tile from this builder, even if it is
            // visible.
            switch ((int)eventType)
            {
                case 6: case 7:
                case 257: case 258:
                case 515: case 516:
                case 522: case 523: case 524: case 525: case 526: case 527: case 528: case 529:
                case 1025: case 1026: case 1027: case 1028: case 1029: case 1030: case 1031: case 1032:
                case 1033: case 1034: case 1035: case 1036: case 1037: case 1038: case 1039: case 1040:
                case 1281: case 1282:
                case 1285: case 1286: case 1287: case 1288: case 1289: case 1290: case 1291: case 1292:
                case 1293: case 1294: case 1295: case 1296: case 1297:
                case 1299: case 1300:
                case 1537: case 1538: case 1539: case 1540: case 1541: case 1542: case 1543: case 1544:
                case 1545: case 1546:
                case 1793:
                case 1798: case 1799:
                case 2049: case 2050: case 2051: case 2053: case 2058: case 2059:
                case 2305: case 2306:
                case 4097: case 4098: case 4099: case 4100: case 4101: case 4102: case 4103: case 4104:
                case 4105: case 4106: case 4107: case 4108: case 4109: case 4110: case 4111: case 4112:
                case 4113: case 4114: case 4115: case 4116: case 4117: case 4118: case 4119: case 4120:
                case 4121: case 4122: case 4123: case 4124: case 4125: case 4126:
                case 4865: case 4866: case 4867:
                case 5889: case 5890: case 5891: case 5892: case 5893: case 5894: case 5895: case 5896:
                case 5897: case 5898: case 5899:
                case 5901:
                case 5907:
                case 6145: case 6146: case 6147:
                case 8193: case 8194: case 8195: case 8196: case 8197: case 8198: case 8199: case 8200:
                case 8201: case 8202: case 8203: case 8204: case 8205: case 8206: case 8207: case 8208:
                case 8209: case 8210: case 8211: case 8212: case 8213: case 8214: case 8215:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the ITileContent object from the provided fields
        /// </summary>
        /// <param name="fields">The fields collection.</param>
        /// <returns>
        /// The requested content if built, otherwise null.
        /// </returns>
        protected override ITileContentGroup Build(FieldsCollection fields)
        {
            // Incidents, alarms, field sets without an event type and unsupported or hidden event
            // types are left to other builders, so null here lets them try.
            if (!CanBuildType(fields))
            {
                return null;
            }

            Guid accessPointGuid = fields.GetValueOrDefault<Guid>("AccessPointGuid");
            Guid accessPointGroupGuid = fields.GetValueOrDefault<Guid>("AccessPointGroupGuid");

            // When only the access point is known, its parent group is looked up and written back
            // into the fields so that the sub-content builders called below see the group and
            // device too.
            if (accessPointGroupGuid == Guid.Empty)
            {
                var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                // If the access point cannot be found, the group guid stays empty and the lookup
                // below finds no group, so no content is built.
                if (accessPoint != null)
                {
                    accessPointGroupGuid = accessPoint.GetParentAPG();
                    fields["AccessPointGroupGuid"] = accessPointGroupGuid;
                    fields["DeviceGuid"] = accessPoint.Device;
                }
            }

            AccessControlEventContent content = null;

            // A tile group is built only when the access point group exists; otherwise the method
            // returns null.
            var accessPointGroup = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(accessPointGroupGuid);
            if (accessPointGroup != null)
            {
                IEntityContentGroup sourceEntity = BuildSourceEntityContent(fields);

                content = new AccessControlEventContent(fields, sourceEntity);
                // Initialize must run before sub-contents are merged into this content.
                content.Initialize(Workspace);

                var tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                if (tileContentBuilderService != null)
                {
                    // The first selection candidate found across the children is kept; later
                    // BuildSubContents calls do not replace it.
                    ITileContent externalCurrent = null;

                    // Each child of the group is offered to the sub-content builder service, so
                    // all sub-devices of one entrance end up in a single tile group.
                    foreach (var accessPointGuidChild in accessPointGroup.Children)
                    {
                        ITileContent childCurrent;
                        IList<ITileContent> tiles = tileContentBuilderService.BuildSubContents(accessPointGuidChild, content, fields, out childCurrent);
                        if (externalCurrent == null)
                        {
                            externalCurrent = childCurrent;
                        }

                        if (tiles != null)
                        {
                            foreach (ITileContent tile in tiles)
                            {
                                content.Merge(tile);

                                // If there is no selection candidate yet and if the children guid
                                // is the access point, we set the current to the one we just created
                                if (externalCurrent == null && accessPointGuidChild == accessPointGuid)
                                {
                                    externalCurrent = tile;
                                }
                            }
                        }
                    }

                    // Some modules need to the TileContentGroup to be actually selected when the tree is reloaded
                    if (externalCurrent != null)
                    {
                        // Current is only replaced when a candidate was found; otherwise it keeps
                        // whatever the content set for itself.
                        content.Current = externalCurrent;
                    }
                }

                // If no children to this content, we want to show a default tile where operations will be possible
                // This methods will execute only if there's not source (like the Access Point has been deleted
                // or there is not any current event
                if (sourceEntity != null && content.Contents.Count == 0)
                {
                    content.Merge(sourceEntity);
                }
            }

            return content;
        }

        /// <summary>
        /// Gets the Results if it finds a validate type for the current builder
        /// </summary>
        /// <param name="fields">the fields</param>
        /// <returns>was able to build the correct type</returns>
        private bool CanBuildType(FieldsCollection fields)
        {
            if (fields == null)
            {
                return false;
            }

            // Fields that carry an incident or alarm guid are never handled here, even when they
            // also carry a supported event type.
            if (fields.Contains("IncidentGuid"))
            {
                return false;
            }

            if (fields.Contains("AlarmGuid"))
            {
                return false;
            }

            if (fields.Contains("EventType"))
            {
                EventType eventType = fields.GetValueOrDefault<EventType>("EventType");

                if (AccessControlContentBuilder.IsSupportedEvent(eventType))
                {
                    // A supported event still yields no tile if the event builder marks that type
                    // as not visible.
                    return EventBuilder.IsVisible(eventType);
                }
            }

            return false;
        }
    }
}
