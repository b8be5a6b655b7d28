using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers intrusion areas under their entity type, with IntrusionAreaSerializedData as their
    /// saved form. All stored fields come from MOShapedEntity, so this class adds only its type id
    /// and view.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE112", Lantedor.Synergis.Common.Enumerations.EntityType.IntrusionArea, typeof(MOIntrusionArea.IntrusionAreaSerializedData))]
    public class MOIntrusionArea : MOShapedEntity
    {
        public override Guid Type
        {
            get { return EntityTypeId.IntrusionArea; }
        }

        /// <summary>
        /// Each call returns a new IntrusionArea view bound to this object, so views are not shared
        /// between callers.
        /// </summary>
        public override IMapObjectView CreateView()
        {
            return new IntrusionArea(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("IntrusionArea")]
        public sealed class IntrusionAreaSerializedData : ShapedEntitySerializedData
        {
            /// <summary>
            /// Initializes a new instance of the IntrusionAreaSerializedData class.
            /// </summary>
            public IntrusionAreaSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the IntrusionAreaSerializedData class using an existing IntrusionArea item.
            /// </summary>
            /// <param name="intrusionArea">The IntrusionArea item.</param>
            public IntrusionAreaSerializedData(MOIntrusionArea intrusionArea)
              : base(intrusionArea)
            { }
        }

        #endregion Serialization
    }
}
