/*
 * Zone entity drawn as a shaped map item and stored as an MOZone map object.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Enumerations;
    using System;

    [MapLayer("{7313624E-9B3E-431F-93D1-B83194FA21E0}", DiagnosticId.MonitoringApp_TileMapServiceLoadFailure, 1400)]
    public class Zone : ShapedEntityItem
    {
        public override Guid LayerId
        {
            get
            {
                // The layer id comes from the MapsHelper mapping for the Zone entity type rather
                // than from a literal here.
                return MapsHelper.GetLayerIdForEntityType(EntityType.Zone);
            }
        }
        public Zone()
        {
        }

        public Zone(Guid entityId) : base(entityId)
        {
        }

        /// <summary>
        /// Builds the item from a stored zone map object.
        /// </summary>
        public Zone(MOZone zone) : base(zone)
        {
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOZone();
        }
    }

}
