/*
 * Reads the DescriptionAttribute text of an enum member; the proxy uses it to match AxisWebService
 * values against reported namespaces.
 */
using System;

namespace DorneRa
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Finds the member field by the value's name, so the value must be exactly one declared
        /// member. Without the attribute, the name itself is returned.
        /// </summary>
        public static string Description(this Enum enumValue)
        {
            object[] attributes = enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return (attributes.Length > 0) ? ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description : enumValue.ToString();
        }
    }
}
