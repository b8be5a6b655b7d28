// Written from its callers in 049 (browser items, drill-down categories, entity type filter).
using System;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// Images of the platform's entity types.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// The small image of an entity type: the catalogue image named like the type, or
        /// <see cref="Images.SmallImage.None"/> when there is none.
        /// </summary>
        public static Images.SmallImage GetSmallImage(this EntityType type)
        {
            Images.SmallImage image;
            return Enum.TryParse(type.ToString(), false, out image) && Enum.IsDefined(typeof(Images.SmallImage), image)
                ? image
                : Images.SmallImage.None;
        }

        /// <summary>The large image of an entity type, named like the type, or None.</summary>
        public static Images.LargeImage GetLargeImage(this EntityType type)
        {
            Images.LargeImage image;
            return Enum.TryParse(type.ToString(), false, out image) && Enum.IsDefined(typeof(Images.LargeImage), image)
                ? image
                : Images.LargeImage.None;
        }

        /// <summary>The [Enumeration] attribute of the enum value, or null (054 calls it on this class, not as an extension).</summary>
        public static EnumerationAttribute GetEnumerationAttribute(Enum value)
        {
            return EnumerationAttributeExtensions.GetEnumerationAttribute(value);
        }
    }
}
