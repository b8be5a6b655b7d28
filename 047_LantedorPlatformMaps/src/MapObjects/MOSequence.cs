using System;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers sequences with SequenceSerializedData as their saved form. Only the linked entity
    /// id from EntitySerializedData is stored; this class adds no fields of its own.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE1E7", Lantedor.Synergis.Common.Enumerations.EntityType.Sequence, typeof(MOSequence.SequenceSerializedData))]
    public class MOSequence : MOEntity
    {
        /// <summary>
        /// Every sequence sits on this one fixed layer. The same constant is parsed on each read,
        /// so all instances report equal values.
        /// </summary>
        public override System.Guid LayerId
        {
            get { return Guid.Parse("{355FE85B-6377-4B39-BB2E-50D18CA01F82}"); }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Sequence; }
        }

        public override IMapObjectView CreateView()
        {
            return new Sequence(this);
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Sequence")]
        public sealed class SequenceSerializedData : EntitySerializedData
        {
            /// <summary>
            /// Initializes a new instance of the SequenceSerializedData class.
            /// </summary>
            public SequenceSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the SequenceSerializedData class using an existing Sequence item.
            /// </summary>
            /// <param name="sequence">The Sequence item.</param>
            public SequenceSerializedData(MOSequence sequence):base(sequence)
            {}
        }

        #endregion Serialization
    }
}
