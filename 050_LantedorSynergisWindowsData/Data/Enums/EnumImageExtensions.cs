// Written from its callers in 049 (the entity type filter shows each type with its small image).
using System;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Enums
{
    /// <summary>Images of enum values (entity types, access point types) from the platform's image catalogue.</summary>
    public static class EnumImageExtensions
    {
        /// <summary>The small catalogue image named like the value, or null when the catalogue has none.</summary>
        public static ImageSource GetSmallImage(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            Images.SmallImage image;
            if (!Enum.TryParse(value.ToString(), false, out image) || image == Images.SmallImage.None)
            {
                return null;
            }

            return ImageProvider.GetImageSource(image);
        }
    }
}
