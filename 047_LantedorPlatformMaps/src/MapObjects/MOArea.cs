/*
 * Declares the area map object as a shaped entity. It keeps the inherited layer id, reports the
 * area entity type, creates an Area view, and saves with AreaSerializedData, which adds nothing to
 * the shaped entity data.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("5361E622-411B-4101-8A07-9AF19279EADD", EntityType.Area, typeof(AreaSerializedData))]
    public class MOArea : MOShapedEntity
    {
        public override Guid Type
        {
            get
            {
                return EntityTypeId.Area;
            }
        }

        public override IMapObjectView CreateView()
        {
            return new Area(this);
        }

        [XmlRoot("Area")]
        public sealed class AreaSerializedData : ShapedEntitySerializedData
        {
            public AreaSerializedData()
            {
            }

            /// <summary>
            /// GetSerializedData calls this constructor through Activator.CreateInstance, passing
            /// this object.
            /// </summary>
            public AreaSerializedData(MOArea area)
                : base(area)
            {
            }
        }
    }
}
