/*
 * Renders each public property of a configuration object that carries
 * ConfigurationPropertyAttribute as one text line, sorted by name, showing name="value", the
 * default in brackets and a description. A first pass measures names and values to fix one padding
 * width. A second pass formats every line with that width so the bracketed defaults line up. A
 * value that differs from its default is flagged with a "*** " marker placed where padding would
 * otherwise be.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Lantedor.Configuration;

namespace Lantedor.AccessControl.AccessManager
{
    static class ConfigPresenter
    {
        /// <summary>
        /// Generates a string from a configuration object that can be retrieved at run - time.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static string GetConfiguration(object config)
        {
            var result = new StringBuilder();
            // A null config throws NullReferenceException here.
            var properties = config.GetType().GetProperties();
            result.AppendLine(string.Empty);
            var mapping = new SortedDictionary<string, object>();
            // Padding width shared by every line: the largest name.Length + value.Length + 8 over
            // all attributed properties.
            int prependCount = 0;

            foreach (PropertyInfo propInf in properties)
            {
                var attr = propInf.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), false);
                if (attr.Length == 0)
                {
                    continue;
                }

                string name = GetName(propInf, attr);
                string value = GetValue(config, propInf);
                // The 3 covers the = and the two quotes MakeNiceMessage adds around the value, and
                // the 5 leaves a gap. Example: name "Port" and value "80" give 4 + 2 + 3 + 5 = 14.
                int convertedMessageLength = name.Length + value.Length + 3 + 5;
                if (convertedMessageLength > prependCount)
                {
                    prependCount = convertedMessageLength;
                }
            }

            foreach (PropertyInfo propInf in properties)
            {
                var attr = propInf.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), false);
                if (attr.Length == 0)
                {
                    continue;
                }

                string name = GetName(propInf, attr);
                string desc = GetDescription(propInf);
                string defaultVal = GetDefaultValue((ConfigurationPropertyAttribute)attr[0], propInf);
                string val = GetValue(config, propInf);
                string strToWrite = MakeNiceMessage(name, val, defaultVal, desc, prependCount);
                // Add throws ArgumentException if two properties resolve to the same name, for
                // example when an attribute Name equals another property's name.
                mapping.Add(name, strToWrite);
            }

            // Appending in lexicographical order
            foreach (var kvp in mapping)
            {
                result.Append(kvp.Value);
            }
            result.AppendLine(string.Empty);
            return result.ToString();
        }

        private static string MakeNiceMessage(string name, string value, string defaultValue, string desc, int length)
        {
            // Continuing the example, a width of 14 becomes 18. Port="80" is padded to 18 when it
            // matches the default, or to 14 followed by "*** " when it differs, so the bracket
            // starts at column 18 either way.
            length += 4; // for every * that can be prepended.
              
            var prop = $"{name}=\"{value}\"";
            // Compares the rendered strings ordinally and case-sensitively, so both sides must
            // have gone through the same TimeSpan and Guid normalization.
            var different = !ValuesAreEqual(value, defaultValue);
            var formatLength = different ? length - 4 : length;
            // The doubled braces survive interpolation as format placeholders, giving for example
            // {0,-18}{3}[{1}] - {2}; the negative alignment left-justifies prop.
            return string.Format($"{{0,-{formatLength}}}{{3}}[{{1}}] - {{2}}\n", prop, defaultValue, desc, different ? "*** " : string.Empty);
        }

        public static string GetName(PropertyInfo propertyInfo, Object[] attr)
        {
            var name = ((ConfigurationPropertyAttribute)attr[0]).Name;
            // Falls back to the property's own name when the attribute's Name is null or empty;
            // attr must be non-empty, and both callers check its length first.
            return string.IsNullOrEmpty(name) ? propertyInfo.Name : name;
        }

        public static string GetValue(Object obj, PropertyInfo propertyInfo)
        {
            string value = string.Empty;

            // Ensure that empty values are printed rather than the type of the object.
            var objValue = propertyInfo.GetValue(obj, null);
            // Null yields an empty string, which matches a null default (also rendered empty), so
            // no marker appears.
            if (objValue == null)
            {
                return string.Empty;
            }

            // For TimeSpan and Guid properties this text is re-parsed below, so its form matches
            // the default as normalized in GetDefaultValue.
            value = objValue.ToString();

            // Type descriptors have "sensitive" ToString. We must parse values accordingly
            if (propertyInfo.PropertyType == typeof(TimeSpan)) value = TimeSpan.Parse(value).ToString();
            if (propertyInfo.PropertyType == typeof(Guid)) value = Guid.Parse(value).ToString();

            return value;
        }

        private static string GetDefaultValue(ConfigurationPropertyAttribute attr, PropertyInfo propertyInfo)
        {
            // The default is normalized like the value: "0:5:0" becomes "00:05:00", and
            // Guid.ToString gives lower-case hyphenated text whatever the default's casing, so
            // equal values are not flagged as different.
            Object value = attr.DefaultValue;
            if (value == null)
            {
                return string.Empty;
            }

            // Type descriptors have "sensitive" ToString. We must parse values accordingly
            if (propertyInfo.PropertyType == typeof(TimeSpan)) value = TimeSpan.Parse(value.ToString());
            if (propertyInfo.PropertyType == typeof(Guid)) value = Guid.Parse(value.ToString());

            return value.ToString();
        }

        private static string GetDescription(PropertyInfo propertyInfo)
        {
            var attr = propertyInfo.GetCustomAttributes(typeof(PropertyDescriptionAttribute), false);
            // A property without PropertyDescriptionAttribute gets an empty description.
            return attr.Length == 0 ? string.Empty : ((PropertyDescriptionAttribute)attr[0]).Description;
        }

        private static bool ValuesAreEqual(Object val, Object val2)
        {
            // When both are null the values count as equal; when only val is null,
            // val2.Equals(null) gives false.
            if (val == null && val2 == null)
            {
                return true;
            }
            else if (val == null)
            {
                return val2.Equals(val);
            }

            return val.Equals(val2);
        }
    }
}
