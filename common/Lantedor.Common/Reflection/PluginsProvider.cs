// Written from its callers in 051 (the archiver agent's plug-in loader): the plug-in types a list
// file names, created by their default constructor. The list is XML beside the program:
//   <Plugins><Plugin Assembly="Name.dll" Type="Namespace.Type" /></Plugins>
// A missing list, or one that names nothing, gives no plug-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Lantedor.Reflection
{
    public class PluginsProvider
    {
        private readonly string m_directory;

        public PluginsProvider()
            : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        public PluginsProvider(string directory)
        {
            m_directory = directory;
        }

        /// <summary>The types the list names that implement T; a type that cannot be loaded is left out.</summary>
        public List<Type> EnumeratePlugins<T>(string listFileName)
        {
            var result = new List<Type>();
            var path = Path.Combine(m_directory, listFileName);
            if (!File.Exists(path))
                return result;
            foreach (var plugin in XDocument.Load(path).Descendants("Plugin"))
            {
                var assemblyName = (string)plugin.Attribute("Assembly");
                var typeName = (string)plugin.Attribute("Type");
                if (string.IsNullOrEmpty(typeName))
                    continue;
                try
                {
                    var assembly = string.IsNullOrEmpty(assemblyName) ? typeof(T).Assembly : Assembly.LoadFrom(Path.Combine(m_directory, assemblyName));
                    var type = assembly.GetType(typeName, false);
                    if (type != null && typeof(T).IsAssignableFrom(type) && !type.IsAbstract)
                        result.Add(type);
                }
                catch (Exception ex) when (ex is IOException || ex is BadImageFormatException || ex is ReflectionTypeLoadException)
                {
                }
            }
            return result;
        }

        public static T CreatePlugin<T>(Type pluginType)
        {
            return (T)Activator.CreateInstance(pluginType);
        }
    }
}
