using System;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers polygons and polylines. Both share this type, and IsPolyline tells them apart.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE120", typeof(MOPolygon.PolygonSerializedData))]
    public class MOPolygon : MOShape
    {
        /// <summary>
        /// Gets/sets whether the item is a polyline or not.
        /// </summary>
        public bool IsPolyline
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the item's (logical) layer id.
        /// </summary>
        public override Guid LayerId
        {
            // Computed on every read from the linked entity's current type. It can change when
            // EntityId changes or when the proxy starts returning that entity.
            get { return MapsHelper.GetLayerIdForEntityType(GetEntityType()); }
        }

        /// <summary>
        /// Gets the item's type guid.
        /// </summary>
        public override Guid Type
        {
            get { return EntityTypeId.Polygon; }
        }

        public MOPolygon()
        {
        }

        /// <summary>
        /// Gets the custom MapItem for this entity.
        /// </summary>
        /// <returns>A reference to the custom interface, null if no custom interface exists.</returns>
        public override IMapObjectView CreateView()
        {
            return new PolygonShapeItem(this);
        }

        /// <summary>
        /// Gets the type of this entity.
        /// </summary>
        /// <returns>The item's entity type.</returns>
        public EntityType GetEntityType()
        {
            // Returns Unknown when there is no proxy, when EntityId is Guid.Empty, or when the
            // proxy returns no entity for it.
            if (m_proxy != null && EntityId != Guid.Empty)
            {
                Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity entity = m_proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(this.EntityId);
                if (entity != null)
                    return entity.Type;
            }
            return EntityType.Unknown;
        }

        /// <summary>
        /// Fills the map item with data from the serialized item
        /// </summary>
        /// <param name="data">The serialized data</param>
        protected override void FillWithSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            // Base shape fields are filled first. IsPolyline is copied only from
            // PolygonSerializedData; for any other data it keeps its current value.
            if (data is PolygonSerializedData serializedData)
            {
                IsPolyline = serializedData.IsPolyline;
            }
        }


        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Polygon")]
        public class PolygonSerializedData : ShapeSerializedData
        {
            /// <summary>
            /// Gets or sets whether the item is a polyline or not.
            /// </summary>
            [XmlElement("IsPolyline")]
            public bool IsPolyline
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the PolygonSerializedData class.
            /// </summary>
            public PolygonSerializedData()
            {
            }

            /// <summary>
            /// Initializes a new instance of the PolygonSerializedData class using an existing polygon item.
            /// </summary>
            /// <param name="polygon">The polygon item.</param>
            public PolygonSerializedData(MOPolygon polygon)
                : base(polygon)
            {
                // Shape fields come from the base constructor; only the polyline flag is added
                // here.
                IsPolyline = polygon.IsPolyline;
            }
        }

        #endregion Serialization
    }
}
