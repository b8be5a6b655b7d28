using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using System.Reflection;

namespace Lantedor.Configuration
{
    /// <summary>Marks a class read as a configuration section; DefaultName names it inside its group.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurationClassAttribute : Attribute
    {
        public string DefaultName { get; set; }
    }

    /// <summary>Marks a setting of a configuration class and gives the value used when none is configured.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationPropertyAttribute : Attribute
    {
        public object DefaultValue { get; set; }

        /// <summary>The setting's name in the configuration; the property's name when not given.</summary>
        public string Name { get; set; }

        public bool IsRequired { get; set; }
    }

    /// <summary>
    /// Builds configuration sections: each [ConfigurationProperty] takes its default, then the
    /// application setting named "group/section/Property" when the config file has one.
    /// </summary>
    public sealed class GlobalConfigurationManager
    {
        public static readonly GlobalConfigurationManager Instance = new GlobalConfigurationManager();

        private GlobalConfigurationManager()
        {
        }

        private readonly System.Collections.Generic.Dictionary<string, ConfigurationGroup> m_groups = new System.Collections.Generic.Dictionary<string, ConfigurationGroup>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The configuration group of that name (one object a name), whose Changed tells of a new configuration.</summary>
        /// <summary>The folder the configuration files are read from instead of the product's; null for the product's.</summary>
        public string ConfigurationFolderOverride { get; set; }

        public ConfigurationGroup GetConfiguration(string groupName)
        {
            lock (m_groups)
            {
                ConfigurationGroup group;
                if (!m_groups.TryGetValue(groupName, out group))
                    m_groups.Add(groupName, group = new ConfigurationGroup(groupName));
                return group;
            }
        }

        /// <summary>The section of the group, read once and held by its container.</summary>
        public Core.SectionContainer<T> GetSectionContainer<T>(string groupName) where T : new()
        {
            return new Core.SectionContainer<T>(GetConfigurationSection<T>(groupName));
        }

        public static T GetConfigurationSection<T>(string groupName) where T : new()
        {
            var section = new T();
            var classAttribute = typeof(T).GetCustomAttribute<ConfigurationClassAttribute>();
            var sectionName = classAttribute != null && classAttribute.DefaultName != null ? classAttribute.DefaultName : typeof(T).Name;
            foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var propertyAttribute = property.GetCustomAttribute<ConfigurationPropertyAttribute>();
                if (propertyAttribute == null || !property.CanWrite)
                    continue;
                object value = propertyAttribute.DefaultValue;
                var configured = ReadAppSetting(groupName + "/" + sectionName + "/" + (propertyAttribute.Name ?? property.Name));
                if (configured != null)
                    value = configured;
                if (value == null)
                    continue;
                var targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (!targetType.IsInstanceOfType(value))
                    value = value is string text
                        ? TypeDescriptor.GetConverter(targetType).ConvertFromInvariantString(text)
                        : Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
                property.SetValue(section, value);
            }
            return section;
        }

        /// <summary>
        /// Writes the section's settings (their values now) to "{group}.gconfig" beside the
        /// application, as appSettings entries "group/section/Property" that the application's
        /// config file can take; a setting written before under the same key is replaced.
        /// </summary>
        public static void SetConfigurationSection(string groupName, object section)
        {
            if (section == null)
                throw new ArgumentNullException(nameof(section));
            var type = section.GetType();
            var classAttribute = type.GetCustomAttribute<ConfigurationClassAttribute>();
            var sectionName = classAttribute != null && classAttribute.DefaultName != null ? classAttribute.DefaultName : type.Name;
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, groupName + ".gconfig");
            var document = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("configuration", new XElement("appSettings")));
            var settings = document.Root.Element("appSettings");
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var propertyAttribute = property.GetCustomAttribute<ConfigurationPropertyAttribute>();
                if (propertyAttribute == null || !property.CanRead)
                    continue;
                var key = groupName + "/" + sectionName + "/" + (propertyAttribute.Name ?? property.Name);
                settings.Elements("add").Where(e => (string)e.Attribute("key") == key).Remove();
                var value = property.GetValue(section);
                settings.Add(new XElement("add", new XAttribute("key", key),
                    new XAttribute("value", Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty)));
            }
            document.Save(file);
        }

        /// <summary>The value of an appSettings entry of the application's config file, or null.</summary>
        private static string ReadAppSetting(string key)
        {
            try
            {
                var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    return null;
                var entry = XDocument.Load(file).Descendants("appSettings").Elements("add")
                    .FirstOrDefault(e => (string)e.Attribute("key") == key);
                return entry == null ? null : (string)entry.Attribute("value");
            }
            catch (Exception)
            {
                // An unreadable config file leaves every setting at its default.
                return null;
            }
        }

        /// <summary>The section of the running program's own group (named after the program), as GetConfigurationSection reads it.</summary>
        public static T GetExeConfigurationSection<T>() where T : new()
        {
            var entry = Assembly.GetEntryAssembly();
            return GetConfigurationSection<T>(entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName);
        }
    }
}
