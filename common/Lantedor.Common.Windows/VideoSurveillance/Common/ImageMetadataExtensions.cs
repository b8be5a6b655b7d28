// Written from its callers in 054: reads and writes a snapshot's image properties (EXIF tags).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Lantedor.VideoSurveillance.Common
{
    public static class ImageMetadataExtensions
    {
        private const short Ascii = 2;
        private const short Rational = 5;

        /// <summary>
        /// Sets the property: GPS coordinates given as "d/1,m/1,s/100" (ExifHelper) are stored as three
        /// rationals, every other value as text.
        /// </summary>
        public static void SetMetaValue(this Image image, MetaProperty property, string value)
        {
            var item = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
            item.Id = (int)property;
            if (property == MetaProperty.GpsLatitude || property == MetaProperty.GpsLongitude)
            {
                item.Type = Rational;
                item.Value = (value ?? string.Empty).Split(',').SelectMany(part =>
                {
                    var terms = part.Split('/');
                    return BitConverter.GetBytes(uint.Parse(terms[0], CultureInfo.InvariantCulture))
                        .Concat(BitConverter.GetBytes(terms.Length > 1 ? uint.Parse(terms[1], CultureInfo.InvariantCulture) : 1u));
                }).ToArray();
            }
            else
            {
                item.Type = Ascii;
                item.Value = Encoding.UTF8.GetBytes((value ?? string.Empty) + "\0");
            }
            item.Len = item.Value.Length;
            image.SetPropertyItem(item);
        }

        /// <summary>The property as text; null when the image does not hold it.</summary>
        public static string GetMetaValue(this Image image, MetaProperty property, string extension)
        {
            if (!image.PropertyIdList.Contains((int)property))
                return null;
            var item = image.GetPropertyItem((int)property);
            if (item.Type == Rational)
                return string.Join(",", Enumerable.Range(0, item.Value.Length / 8).Select(i =>
                    BitConverter.ToUInt32(item.Value, i * 8).ToString(CultureInfo.InvariantCulture) + "/" + BitConverter.ToUInt32(item.Value, i * 8 + 4).ToString(CultureInfo.InvariantCulture)));
            return Encoding.UTF8.GetString(item.Value).TrimEnd('\0');
        }
    }
}
