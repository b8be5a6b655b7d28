using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers plate-reader units under the LPRCamera entity type, while Type reports the LPRUnit
    /// id. Field-of-view data is saved and restored by MOFieldOfViewEntity; this class adds nothing
    /// to it.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE114", Lantedor.Synergis.Common.Enumerations.EntityType.LPRCamera, typeof(MOLprUnit.LprUnitSerializedData))]
    public class MOLprUnit : MOFieldOfViewEntity
    {
        public override Guid Type
        {
            get { return EntityTypeId.LPRUnit; }
        }

        /// <summary>
        /// Each call returns a new LprUnit view bound to this object.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new LprUnit(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("LprUnit")]
        public sealed class LprUnitSerializedData : FieldOfViewEntitySerializedData
        {
            /// <summary>
            /// Initializes a new instance of the LprUnitSerializedData class.
            /// </summary>
            public LprUnitSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the LprUnitSerializedData class using an existing LprUnit item.
            /// </summary>
            /// <param name="lprUnit">The LprUnit item.</param>
            public LprUnitSerializedData(MOLprUnit lprUnit)
              : base(lprUnit)
            { }
        }

        #endregion Serialization
    }
}
