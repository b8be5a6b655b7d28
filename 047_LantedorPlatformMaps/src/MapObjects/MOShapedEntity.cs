/*
 * Abstract base for polygon-based entities such as areas and parking zones. It supplies an
 * abstract data class that their sealed serialized data classes derive from without adding fields.
 */
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Nabu.Page;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Enumerations;


namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MOShapedEntity : MOPolygon
    {
        [XmlRoot("ShapedEntity")]
        public abstract class ShapedEntitySerializedData : PolygonSerializedData
        {
            protected ShapedEntitySerializedData()
            {
            }

            /// <summary>
            /// Lets derived data classes pass the entity on to the polygon data base constructor.
            /// </summary>
            protected ShapedEntitySerializedData(MOShapedEntity entity)
                : base(entity)
            {
            }
        }
    }
}
