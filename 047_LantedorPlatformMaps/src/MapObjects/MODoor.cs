using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using System;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers doors with DoorSerializedData as their saved form. Only the linked entity id is
    /// stored.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE1E9", Lantedor.Synergis.Common.Enumerations.EntityType.Door, typeof(MODoor.DoorSerializedData))]
    public class MODoor : MOEntity
    {
        /// <summary>
        /// Every door sits on this one fixed layer, parsed from the same constant on each read.
        /// </summary>
        public override System.Guid LayerId
        {
            get { return Guid.Parse("{2B3D0068-F7E6-4472-951E-57D9C5AAACDC}"); }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Door; }
        }

        /// <summary>
        /// Each call returns a new Door view bound to this object.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new Door(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Door")]
        public sealed class DoorSerializedData : EntitySerializedData
        {
            /// <summary>
            /// Initializes a new instance of the DoorSerializedData class.
            /// </summary>
            public DoorSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the DoorSerializedData class using an existing Door item.
            /// </summary>
            /// <param name="door">The Door item.</param>
            public DoorSerializedData(MODoor door) : base(door)
            { }
        }

        #endregion Serialization
    }
}
