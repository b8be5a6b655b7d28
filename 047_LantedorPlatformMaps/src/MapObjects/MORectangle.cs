using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers rectangles with RectangleSerializedData as their saved form. Colours, points and
    /// the entity link are saved by ShapeSerializedData.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE119", typeof(MORectangle.RectangleSerializedData))]
    public class MORectangle : MOShape
    {
		public override Guid Type
		{
	        get { return EntityTypeId.Rectangle; }
	    }

        /// <summary>
        /// Each call returns a new RectangleShapeItem bound to this object.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new RectangleShapeItem(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Rectangle")]
        public sealed class RectangleSerializedData : ShapeSerializedData
        {
            /// <summary>
            /// Initializes a new instance of the RectangleSerializedData class.
            /// </summary>
            public RectangleSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the RectangleSerializedData class using an existing Rectangle item.
            /// </summary>
            /// <param name="rectangle">The Rectangle item.</param>
            public RectangleSerializedData(MORectangle rectangle)
                : base(rectangle)
            { }
        }

        #endregion Serialization
    }
}
