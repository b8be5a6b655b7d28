using System;
using System.Collections.Generic;
using Lantedor.IntrusionDetection.Ddk.Loader;

namespace Lantedor.IntrusionDetection.Ddk.Services
{
    /// <summary>
    /// This is a process-wide cache of descriptors keyed by extension id. Ids are added from the
    /// loader and never removed here.
    /// </summary>
    public class ExtensionDescriptorProvider
    {
        // Holds a dictionary for all the unit types. Unit types are identified by a unit driver id
        private static readonly IDictionary<Guid, ExtensionDescriptor> s_descriptors = new Dictionary<Guid, ExtensionDescriptor>();
        /// <summary>
        /// This lock guards s_descriptors during the check-and-fill step. The final read at the
        /// return also happens inside the lock.
        /// </summary>
        private static readonly object s_lock = new object();

        /// <summary>
        /// Throws if the id is still unknown after the loader has been asked. It never returns
        /// null.
        /// </summary>
        public static ExtensionDescriptor GetDescriptor(Guid extensionId)
        {
            // A cache miss asks the loader again each time. The loader reloads nothing after its
            // first load, so later misses only copy its current list.
            lock (s_lock)
            {
                // Search for the unit driver id in the known list of unit types
                if (!s_descriptors.ContainsKey(extensionId))
                {
                    // If we didn't find it, load all the known intrusion unit types in the DDK plug-ins folder
                    IEnumerable<ExtensionDescriptor> exts = DdkExtensionLoader.GetDescriptors();
                    // A descriptor from a failed load has a null AlarmPanelAttribute, so it is
                    // skipped.
                    foreach (ExtensionDescriptor ext in exts)
                    {
                        if (ext.AlarmPanelAttribute == null)
                            continue;
                        // The indexer overwrites on duplicate ids, so the last descriptor returned
                        // for an id replaces any earlier one.
                        s_descriptors[ext.AlarmPanelAttribute.ExtensionId] = ext;
                    }

                    // If we still don't have it let's throw an exception
                    if (!s_descriptors.ContainsKey(extensionId))
                        throw new Exception(
                            $"Intrusion Detection Panel with Extension Id {extensionId} is unknown.");
                }

                // This read is inside the lock. It is reached only after the key has been confirmed,
                // and entries are never removed from this cache.
                return s_descriptors[extensionId];
            }
        }
    }
}
