/*
 * Declares the access control unit map object. It reports its own fixed layer id and the access
 * control unit entity type, and creates an AccessControlUnit view. It saves through the nested
 * data class, which adds no fields to the inherited entity data.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("8F9D6059-AA93-435C-8438-2D1355AF336D", EntityType.Unit, typeof(AccessControlUnitSerializedData))]
    public class MOAccessControlUnit : MOUnit
    {
        public override Guid LayerId
        {
            get
            {
                return new Guid("{C8039958-3DDF-4B53-9F3E-FA527C432B98}");
            }
        }
        public override Guid Type
        {
            get
            {
                return EntityTypeId.AccessControlUnit;
            }
        }

        public override IMapObjectView CreateView()
        {
            return new AccessControlUnit(this);
        }

        [XmlRoot("AccessControlUnit")]
        public sealed class AccessControlUnitSerializedData : EntitySerializedData
        {
            /// <summary>
            /// XmlSerializer needs this parameterless constructor when Deserialize reads the object
            /// back from XML.
            /// </summary>
            public AccessControlUnitSerializedData()
            {
            }

            /// <summary>
            /// GetSerializedData calls this through Activator.CreateInstance and passes the map
            /// object, so this signature must stay.
            /// </summary>
            public AccessControlUnitSerializedData(MOAccessControlUnit unit)
                : base(unit)
            {

            }

        }
    }
}
