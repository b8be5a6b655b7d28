using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>Converts the platform's entity types to the kit's access-control ones.</summary>
    public static class EntityTypeExtensions
    {
        /// <summary>
        /// The <see cref="AccessControlEntityType"/> whose converter attribute names <paramref name="type"/>;
        /// <see cref="AccessControlEntityType.System"/> for any entity that is not an access-control one.
        /// </summary>
        public static AccessControlEntityType ToAccessControlEntityType(this EntityType type)
        {
            AccessControlEntityType converted;
            return EnumerationConverter.TryConvertFromInternal(type, out converted) ? converted : AccessControlEntityType.System;
        }
    }
}
