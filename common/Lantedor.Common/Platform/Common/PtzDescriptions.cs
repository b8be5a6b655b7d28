/*
 * Converts enum values to display text and back for property grids and other TypeConverter users.
 * The text is looked up in three steps: a resource string when the enum's ResourceAttribute names
 * a base name, then the field's DescriptionAttribute, then the value's name. ConvertFrom runs this
 * in reverse by producing the text of every defined value and matching it without regard to case.
 * The PTZ enum and attribute tie fields of other enums to a data-model coordinates type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Lantedor.DataModel.Enumerations
{
    /// <summary>How pan, tilt and zoom values are to be read.</summary>
    public enum PtzCoordinatesType
    {
        /// <summary>
        /// Relative follows as 2, so default(PtzCoordinatesType), which is 0, names no member.
        /// </summary>
        Absolute = 1,
        Relative,
    }
}

namespace Lantedor.Platform.Common.Extensions
{
    /// <summary>Names the data-model PTZ coordinates type an enum value stands for.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ExvPtzDescriptionAttribute : Attribute
    {
        public ExvPtzDescriptionAttribute(Lantedor.DataModel.Enumerations.PtzCoordinatesType coordinatesType)
        {
            CoordinatesType = coordinatesType;
        }

        public Lantedor.DataModel.Enumerations.PtzCoordinatesType CoordinatesType { get; private set; }
    }

    /// <summary>Where an enum's display texts are: a resource base name, keyed "{EnumType}_{Value}".</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class ResourceAttribute : Attribute
    {
        public string BaseName { get; set; }
        public Type EnumType { get; set; }
    }

    /// <summary>
    /// Converts enum values to their display text and back: the resource text named by the enum's
    /// <see cref="ResourceAttribute"/> when there is one, else the value's
    /// <see cref="DescriptionAttribute"/>, else its name.
    /// </summary>
    public class EnumDescriptionConverter : EnumConverter
    {
        private readonly Type m_enumType;

        public EnumDescriptionConverter(Type type)
            : base(type)
        {
            m_enumType = type;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only values of exactly the converter's enum type get display text; other values and
            // other destination types go to EnumConverter.
            if (destinationType == typeof(string) && value != null && value.GetType() == m_enumType)
            {
                return GetText(value, culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                // Enum.GetValues yields values sorted by magnitude, so when two values share a
                // text, the lower one wins.
                foreach (var candidate in Enum.GetValues(m_enumType))
                {
                    if (string.Equals(GetText(candidate, culture), text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return candidate;
                    }
                }
            }
            // Text that matches no value's display text falls to EnumConverter, which parses enum
            // names.
            return base.ConvertFrom(context, culture, value);
        }

        private string GetText(object value, CultureInfo culture)
        {
            var name = Enum.GetName(m_enumType, value);
            // An undefined value, such as 0 for PtzCoordinatesType, skips resources and
            // descriptions and shows its number.
            if (name == null) return value.ToString();

            var resource = m_enumType.GetCustomAttribute<ResourceAttribute>();
            if (resource?.BaseName != null)
            {
                try
                {
                    // For PtzCoordinatesType.Relative the key is "PtzCoordinatesType_Relative"; a
                    // null or empty string falls through to the description.
                    var text = new ResourceManager(resource.BaseName, m_enumType.Assembly).GetString(m_enumType.Name + "_" + name, culture);
                    if (!string.IsNullOrEmpty(text)) return text;
                }
                catch (MissingManifestResourceException)
                {
                }
            }
            // A field without a DescriptionAttribute shows its own name.
            var description = m_enumType.GetField(name)?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return description?.Description ?? name;
        }
    }
}
