/*
 * Finds alarm panel extension assemblies in the application base directory once per process and
 * keeps their descriptors in a static dictionary keyed by extension Guid. Each public method calls
 * EnsureLoaded first. Under a lock, EnsureLoaded scans the files, gets one descriptor per file
 * from TryLoad, and keeps the first descriptor seen for each Guid. A file that fails to load
 * becomes an error descriptor instead of an exception, so the scan carries on past it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Lantedor.Diagnostics.Logging;
using Lantedor.IntrusionDetection.Ddk.Attributes;
using Lantedor.IntrusionDetection.Ddk.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk.Loader
{
    /// <summary>
    /// Unit driver loader
    /// </summary>
    internal static class DdkExtensionLoader
    {
        /// <summary>
        /// Also serves as the lock object. Entries are added only during the first load and removed
        /// only by ExcludeExtensions.
        /// </summary>
        private static readonly Dictionary<Guid, ExtensionDescriptor> s_descriptors = new Dictionary<Guid, ExtensionDescriptor>();
        private static ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(DdkExtensionLoader));
        /// <summary>
        /// Set inside the lock only after the dictionary is filled, so the scan runs once. If the
        /// scan throws, the flag stays false and the next call scans again.
        /// </summary>
        private static bool s_loaded;

        /// <summary>
        /// Find the unit driver extension obtained by its id
        /// </summary>
        /// <param name="id">Unit driver id</param>
        /// <returns>Unit driver extension if found, otherwise null</returns>
        public static ExtensionDescriptor FindExtension(Guid id)
        {
            EnsureLoaded();

            ExtensionDescriptor extensionDescriptor;
            // An unknown Guid returns null instead of throwing. This includes a Guid removed by
            // ExcludeExtensions.
            return s_descriptors.TryGetValue(id, out extensionDescriptor) ? extensionDescriptor : null;
        }


        /// <summary>
        /// Obtains the DDK plug-in descriptors
        /// </summary>
        /// <returns></returns>
        public static List<ExtensionDescriptor> GetDescriptors()
        {
            EnsureLoaded();
            // Returns a new list, so callers can keep or change it without touching the cache.
            return s_descriptors.Values.ToList();
        }

        private static void EnsureLoaded()
        {
            lock (s_descriptors)
            {
                if (s_loaded)
                    return;

                var extensions = LoadExtensions();

                foreach (ExtensionDescriptor newExtension in extensions)
                {
                    var newExtensionId = newExtension.ExtensionId;
                    // A failed load has no attribute, so its ExtensionId is the empty Guid. Only
                    // the first such failure is kept, and later ones are logged here as
                    // duplicates.
                    if (s_descriptors.ContainsKey(newExtensionId))
                    {
                        var existingDriver       = s_descriptors[newExtensionId];
                        var existingDriverName   = existingDriver.AlarmPanelAttribute?.Name  ?? "UNKNOWN_NAME";
                        var incomingDriverName   = newExtension.AlarmPanelAttribute?.Name  ?? "UNKNOWN_NAME";
                        s_logger.TraceWarning("Duplicate extension found with same Guid {0}. Keeping {1} from {2} and dropping {3} from {4}",
                            newExtensionId, 
                            existingDriverName,
                            existingDriver.FilePath  ?? "UNKNOWN_PATH", 
                            incomingDriverName, 
                            newExtension.FilePath ?? "UNKNOWN_PATH");
                    }
                    else
                    {
                        s_descriptors.Add(newExtensionId, newExtension);
                    }
                }

                s_loaded = true;
            }
        }

        private static ISettingsParser ExtractSettingsParser(Assembly assembly)
        {
            ulong loadedTypes = 0;
            var settingsParserType = typeof(ISettingsParser);
            // Takes the first exported type assignable to ISettingsParser. If constructing it
            // throws, the exception reaches TryLoad's catch and the whole file is recorded as
            // failed.
            foreach (var typeInAssembly in assembly.GetExportedTypes())
            {
                loadedTypes++;
                if (settingsParserType.IsAssignableFrom(typeInAssembly))
                {
                   return Activator.CreateInstance(typeInAssembly) as ISettingsParser;
                }
            }

            return null;
        }

        private static Collection<ExtensionDescriptor> LoadExtensions()
        {
            Collection<ExtensionDescriptor> extensions = new Collection<ExtensionDescriptor>();
            string currentAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;

            // Only the top level of the base directory is searched, for DLLs whose names contain
            // "ddk".
            string[] files = System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*ddk*.dll").Distinct().ToArray();
            foreach (string filePath in files)
            {
                // Compares the name without extension to the executing assembly's name, ignoring
                // case, so this assembly is never loaded as its own extension.
                if (string.Compare(Path.GetFileNameWithoutExtension(filePath), currentAssemblyName, true, CultureInfo.InvariantCulture) != 0) // Ignore DDK self
                {
                    extensions.Add(TryLoad(filePath));
                }
            }

            return extensions;
        }

        /// <summary>
        /// Tries to load a descriptor from a unit driver assembly or a file
        /// </summary>
        /// <param name="filePath">File path where the unit driver assembly is located</param>
        /// <returns>Unit driver descriptor</returns>
        private static ExtensionDescriptor TryLoad(string filePath)
        {
            try
            {
                Assembly assembly = Assembly.LoadFile(filePath);
                var attributes = assembly.GetCustomAttributes(typeof(AlarmPanelExtensionAttribute), false);

                // Exactly one attribute is required. Both zero and several end in the catch below.
                if (attributes == null || attributes.Length != 1)
                {
                    throw new Exception("AlarmPanelExtensionAttribute attribute not found in the plugin assembly.");
                }
                
                var settingsParser = ExtractSettingsParser(assembly);

                var costumEventAttributes = assembly.GetCustomAttributes(typeof(CustomEventAttribute), false);
                return new ExtensionDescriptor(filePath, attributes[0] as AlarmPanelExtensionAttribute, settingsParser, costumEventAttributes.Cast<CustomEventAttribute>().ToArray());
            }
            catch (Exception ex)
            {
                // A failure in loading, attribute lookup or parser creation becomes a descriptor
                // that carries the exception.
                return new ExtensionDescriptor(filePath, ex);
            }
        }

        /// <summary>
        /// Excludes unit drivers based on their Guids.
        /// </summary>
        /// <param name="select">The extension ids.</param>
        public static void ExcludeExtensions(IEnumerable<Guid> select)
        {
            // Loading first means a later first load cannot add the removed ids back. Ids not in
            // the dictionary are ignored.
            EnsureLoaded();
            lock (s_descriptors)
            {
                foreach (Guid extensionId in select)
                {
                    s_descriptors.Remove(extensionId);
                }
            }
        }
    }
}
