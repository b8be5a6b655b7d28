using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers linked maps, stored only by the id of the target map entity.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("B23BD887-1EFF-41AA-8152-9EF204A365C5", Lantedor.Synergis.Common.Enumerations.EntityType.Map, typeof(MOMap.MapSerializedData))]
    public class MOMap:MOEntity
    {
        /// <summary>
        /// Every map link sits on this one fixed layer, parsed from the same constant on each read.
        /// </summary>
        public override System.Guid LayerId
        {
            get { return Guid.Parse("{6795529A-7F89-49CB-8C0D-99E7B1B1A8A6}"); }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Map; }
        }

        /// <summary>
        /// Map links never join clusters.
        /// </summary>
        public override bool IsClusterable
        {
            get { return false; }
        }

        public override IMapObjectView CreateView()
        {
            return new Map(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Map")]
        public sealed class MapSerializedData : EntitySerializedData
        {
            /// <summary>
            /// Initializes a new instance of the MapSerializedData class.
            /// </summary>
            public MapSerializedData()
            {}

            /// <summary>
            /// Initializes a new instance of the MapSerializedData class using an existing Map item.
            /// </summary>
            /// <param name="map">The Map item.</param>
            public MapSerializedData(MOMap map):base(map)
            {}
        }

        #endregion Serialization
    }
}
