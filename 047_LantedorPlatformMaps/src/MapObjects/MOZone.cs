using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers zones under the zone entity type, with ZoneSerializedData as their saved form. The
    /// shape, links and entity fields all come from MOShapedEntity, so this class adds only its
    /// type id and its view.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE111", Lantedor.Synergis.Common.Enumerations.EntityType.Zone, typeof(MOZone.ZoneSerializedData))]
    public class MOZone : MOShapedEntity
    {
        public override Guid Type
        {
            get { return EntityTypeId.Zone; }
        }

        /// <summary>
        /// Each call returns a new Zone view bound to this object.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new Zone(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Zone")]
        public sealed class ZoneSerializedData : ShapedEntitySerializedData
        {
            /// <summary>
            /// Initializes a new instance of the ZoneSerializedData class.
            /// </summary>
            public ZoneSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the ZoneSerializedData class using an existing Zone item.
            /// </summary>
            /// <param name="zone">The Zone item.</param>
            public ZoneSerializedData(MOZone zone)
              : base(zone)
            { }
        }

        #endregion Serialization
    }
}
