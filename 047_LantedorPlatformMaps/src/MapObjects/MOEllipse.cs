using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers ellipses, which have no entity type of their own. Colours, points and the entity
    /// link are saved by ShapeSerializedData.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("79112DA3-3D3F-443E-8109-F2EA29D85035", typeof(MOEllipse.EllipseSerializedData))]
    public class MOEllipse : MOShape
    {
        public override Guid Type
        {
            get { return EntityTypeId.Ellipse; }
        }

        /// <summary>
        /// Each call returns a new EllipseShapeItem bound to this object.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new EllipseShapeItem(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Ellipse")]
        public sealed class EllipseSerializedData : ShapeSerializedData
        {
            /// <summary>
            /// Initializes a new instance of the EllipseSerializedData class.
            /// </summary>
            public EllipseSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the EllipseSerializedData class using an existing Ellipse item.
            /// </summary>
            /// <param name="ellipse">The Ellipse item.</param>
            public EllipseSerializedData(MOEllipse ellipse)
                : base(ellipse)
            { }
        }

        #endregion Serialization
    }
}
