/*
 * Holds one integer setting whose default of 32 is declared through configuration attributes, and
 * renders every public property as sorted name and value lines between two blank lines.
 */
using Lantedor.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using Lantedor.Configuration;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    [ConfigurationClass(DefaultName = MercuryConfigFileName)]
    public class MercuryConfig : NotifyPropertyObject
    {
        /// <summary>
        /// Name of the mercury config file.
        /// </summary>
        public const string MercuryConfigFileName = "MercuryConfig";

        /// <summary>
        /// Maximum interface Number
        /// </summary>
        [ConfigurationProperty(Name = "maximumSupportedInterface", DefaultValue = "32")]
        public int MaximumSupportedInterface { get; set; }

        /// <summary>
        /// Gets a formatted output string of the current config file.
        /// </summary>
        /// <returns></returns>
        internal string GetConfiguration()
        {
            var sb = new StringBuilder();

            PropertyInfo[] propertyInfos = typeof(MercuryConfig).GetProperties();
            sb.AppendLine();

            // Sorting by property name fixes the output order, since reflection does not promise
            // one.
            var sorted = new SortedDictionary<string, object>();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                // Values are read from this instance, so the text reflects current settings, not
                // defaults.
                sorted.Add(propertyInfo.Name, propertyInfo.GetValue(this, null));
            }

            foreach (KeyValuePair<string, object> pair in sorted)
            {
                // With the default value this writes "MaximumSupportedInterface = 32" followed by
                // an explicit CRLF.
                sb.AppendFormat("{0} = {1}\r\n", pair.Key, pair.Value);
            }

            sb.AppendLine();

            return sb.ToString();
        }
    }
}
