using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// MapObjectAttribute indicates that a class is supposed to be an object on the map of a specific type
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class MapObjectAttribute : Attribute
    {
        #region Properties

        /// <summary>
        /// Returns the EntityType of the MapObject
        /// </summary>
        public EntityType EntityType { get; private set; }

        /// <summary>
        /// Returns the class that implements IXmlSerializable for the MapObject
        /// </summary>
        public Type Serializer { get; private set; }

        /// <summary>
        /// Returns the type of MapObject exemple Camera, Alarm, Door etc.
        /// </summary>
        public Guid Type { get; private set; }


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapObjectAttribute"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="entityType">The entity type.</param>
        /// <param name="serializer">The serializer.</param>
        public MapObjectAttribute(string type, EntityType entityType, Type serializer)
        {
            // new Guid throws FormatException on a malformed string and ArgumentNullException on
            // null. Attributes are built when read through reflection, so a bad type string fails
            // at that point, not at compile time.
            Type = new Guid(type);
            EntityType = entityType;
            Serializer = serializer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapObjectAttribute"/> class where <see cref="EntityType"/> defaults to Void.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="serializer">The serializer.</param>
        public MapObjectAttribute(string type, Type serializer) : this(type, EntityType.Void, serializer)
        {
        }
        #endregion
    }
}
