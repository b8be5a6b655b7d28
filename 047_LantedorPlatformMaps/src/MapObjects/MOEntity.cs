using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Base for map objects tied to a single monitored entity through Link.
    /// </summary>
    public abstract class MOEntity : MapObject
    {
        /// <summary>
        /// Returns null, not an empty sequence, when Link has no value, so callers must check for
        /// null. When there is a link, it asks for that one entity with its name, reference counts,
        /// access rights and status.
        /// </summary>
        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            List<PrefetchQueryData> dataList = null;
            if (Link.HasValue)
            {
                dataList = new List<PrefetchQueryData>
                {
                    new PrefetchQueryData(Link.Value, propertyFilter: ValidFlags.Name | ValidFlags.ReferenceCount | ValidFlags.ReferenceCountValue | ValidFlags.AccessRight | ValidFlags.Status | ValidFlags.StatusFeature)
                };
            }

            return dataList;
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        public abstract class EntitySerializedData : SerializedData
        {
            /// <summary>
            /// Gets or sets the Id of the linked entity.
            /// </summary>
            [XmlElement("Entity")]
            public Guid Entity
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the EntitySerializedData class.
            /// </summary>
            protected EntitySerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the EntitySerializedData class using an existing map item.
            /// </summary>
            /// <param name="entity">The map item.</param>
            protected EntitySerializedData(MOEntity entity)
                : base(entity)
            {
                // An object with no link is saved with Guid.Empty in Entity.
                Entity = entity.Link.GetValueOrDefault();
            }
        }

        #endregion Serialization
    }
}
