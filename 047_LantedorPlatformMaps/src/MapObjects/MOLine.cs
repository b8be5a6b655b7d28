using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers lines. A line has no fields of its own and stores both endpoints in inherited
    /// position and size fields.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4C27-4E9B-B62F-63D04CFC1019", typeof(MOLine.LineSerializedData))]
    public class MOLine : MOShape
    {
        public override Guid Type
        {
            get { return EntityTypeId.Line; }
        }

        /// <summary>
        /// The endpoints reuse inherited fields. X1 and Y1 map to Longitude and Latitude, and X2
        /// and Y2 map to RelativeWidth and RelativeHeight. For example, a line from (10, 20) to
        /// (30, 40) stores Longitude 10, Latitude 20, RelativeWidth 30 and RelativeHeight 40.
        /// </summary>
        public double X1
        {
            get { return Longitude; }
            set { Longitude = value; }
        }

        public double Y1
        {
            get { return Latitude; }
            set { Latitude = value; }
        }

        public double X2
        {
            get { return RelativeWidth; }
            set { RelativeWidth = value; }
        }

        public double Y2
        {
            get { return RelativeHeight; }
            set { RelativeHeight = value; }
        }

        /// <summary>
        /// Each call returns a new LineShapeItem bound to this object.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new LineShapeItem(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Line")]
        public sealed class LineSerializedData : ShapeSerializedData
        {
            /// <summary>
            /// Initializes a new instance of the LineSerializedData class.
            /// </summary>
            public LineSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the LineSerializedData class using an existing Line item.
            /// </summary>
            /// <param name="line">The Line item.</param>
            public LineSerializedData(MOLine line)
                : base(line)
            { }
        }

        #endregion Serialization
    }
}
