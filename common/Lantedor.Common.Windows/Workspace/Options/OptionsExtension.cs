// In Lantedor.Workspace.Options, where 054 names it in full and 043 imports it.
using System;
using System.Collections.Generic;

namespace Lantedor.Workspace.Options
{
    /// <summary>The settings the option extensions declare: each one's type and default value, per extension type.</summary>
    public static class OptionsExtension
    {
        private static readonly Dictionary<Type, Dictionary<string, KeyValuePair<Type, object>>> s_dependencies = new Dictionary<Type, Dictionary<string, KeyValuePair<Type, object>>>();

        /// <summary>Declares a setting of the extension type, with its value type and default.</summary>
        public static void RegisterDependency(string name, Type valueType, Type ownerType, object defaultValue)
        {
            lock (s_dependencies)
            {
                if (!s_dependencies.TryGetValue(ownerType, out var settings))
                    s_dependencies[ownerType] = settings = new Dictionary<string, KeyValuePair<Type, object>>();
                settings[name] = new KeyValuePair<Type, object>(valueType, defaultValue);
            }
        }

        /// <summary>The settings declared for the extension type (and its base types), with their defaults.</summary>
        public static IDictionary<string, object> GetDefaults(Type ownerType)
        {
            var defaults = new Dictionary<string, object>();
            lock (s_dependencies)
            {
                for (Type type = ownerType; type != null; type = type.BaseType)
                    if (s_dependencies.TryGetValue(type, out var settings))
                        foreach (var setting in settings)
                            if (!defaults.ContainsKey(setting.Key))
                                defaults[setting.Key] = setting.Value.Value;
            }
            return defaults;
        }
    }
}
