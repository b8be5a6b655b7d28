/*
 * Declares the parking zone map object as a shaped entity. It reports the parking zone entity
 * type, creates a ParkingZone view, and saves through ParkingZoneSerializedData, which carries
 * only the inherited shaped entity data.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("F6BA1729-595B-4B13-A5A2-492430BADB6B", EntityType.ParkingZone, typeof(ParkingZoneSerializedData))]
    public class MOParkingZone : MOShapedEntity
    {
        public override Guid Type
        {
            get
            {
                return EntityTypeId.ParkingZone;
            }
        }

        public override IMapObjectView CreateView()
        {
            return new ParkingZone(this);
        }

        /// <summary>
        /// XmlSerializer writes and expects this root element name, and it must match stored map
        /// data for Deserialize to fill the object.
        /// </summary>
        [XmlRoot("ParkingZone")]
        public sealed class ParkingZoneSerializedData : ShapedEntitySerializedData
        {
            public ParkingZoneSerializedData()
            {
            }

            public ParkingZoneSerializedData(MOParkingZone parkingZone)
                : base(parkingZone)
            {
            }
        }
    }
}
