/*
 * Keeps transfer group configs as binary-serialized files in a local cache folder, one file per
 * config, named by its id with a ".cache" extension. Add writes a file, Delete removes it, and
 * Load reads every such file back when the agent starts. Load deserializes only through a binder
 * that maps a fixed set of type names and throws for any other name. All three methods log
 * exceptions and swallow them, so callers get no error signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Entities;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Archiver.ArchiveTransfer.Cache
{
    /// <summary>
    /// Temporary transfer groups are cached on local disk. These temporary transfer group files will
    /// be loaded at agent start.
    /// </summary>
    public class TransferGroupCacheReader : Loggable
    {
        /// <summary>
        /// Path of the cache folder
        /// </summary>
        public string TransferGroupCachePath => GlobalArchiveTransferContext.TransferGroupCachePath;

        /// <summary>
        /// Add a new transfer group file to local cache folder
        /// </summary>
        /// <param name="transferGroupConfig">transfer group config</param>
        public void AddTransferGroupToCache(ITransferGroupConfig transferGroupConfig)
        {
            try
            {
                // A config without an id is not written, because the id is what names the file.
                if (transferGroupConfig.Id == Guid.Empty)
                {
                    return;
                }

                using (var ms = new MemoryStream())
                {
                    // Serialize config object
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(ms, transferGroupConfig);

                    var fileContent = ms.ToArray();

                    // The "D" format gives the hyphenated 36-character form of the id. Delete
                    // builds the same name and Load parses it back. WriteAllBytes replaces any
                    // file of that name, so re-adding a config overwrites its earlier cache.
                    File.WriteAllBytes(Path.Combine(TransferGroupCachePath, $"{transferGroupConfig.Id:D}.cache"), fileContent);
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("Error while adding temporary transfer group to cache folder. Exception: {0}", e);
            }
        }

        /// <summary>
        /// Delete transfer group file from cache folder
        /// </summary>
        /// <param name="transferGroupConfigId"></param>
        public void DeleteTransferGroupFromCache(Guid transferGroupConfigId)
        {
            try
            {
                // Delete cache file in archive transfer cache folder
                if (transferGroupConfigId != Guid.Empty)
                {
                    // This must match the name built in AddTransferGroupToCache, or the file is
                    // never found.
                    var file = Path.Combine(TransferGroupCachePath, $"{transferGroupConfigId:D}.cache");

                    // A missing file is not treated as an error; the call just does nothing.
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("Error while deleting temporary transfer group from cache folder, transferGroupConfigId: {0}. Exception: {1}", transferGroupConfigId.ToString(), e);
            }
        }

        /// <summary>
        /// Load all transfer groups files from agent cache folder
        /// </summary>
        public List<ITransferGroupConfig> LoadTransferGroupsFromCache()
        {
            // This list is returned in every case, so a failure partway through still yields the
            // configs loaded before it.
            var transferConfig = new List<ITransferGroupConfig>();

            try
            {
                // A missing or unreadable folder throws here and ends in the outer catch, which
                // leaves the result empty.
                var cacheFiles = System.IO.Directory.GetFiles(TransferGroupCachePath, "*.cache");

                if (!cacheFiles.Any())
                {
                    return transferConfig;
                }

                foreach (var file in cacheFiles)
                {
                    // Files whose names do not parse as a GUID are skipped without logging. The
                    // parsed id itself is not used afterwards.
                    var isGuid = Guid.TryParse(Path.GetFileNameWithoutExtension(file), out var transferGroupId);

                    if (isGuid)
                    {
                        // A separate try for each file means one corrupt or refused file is logged
                        // and the loop goes on with the rest.
                        try
                        {
                        using (var ms = new MemoryStream(File.ReadAllBytes(file)))
                        {
                            // Deserialize config object, binding only the types the cache files hold
                            var formatter = new BinaryFormatter { Binder = new CacheTypesBinder() };
                            // A deserialized object that does not implement ITransferGroupConfig
                            // is dropped silently.
                            if (formatter.Deserialize(ms) is ITransferGroupConfig config)
                            {
                                transferConfig.Add(config);
                            }
                        }
                        }
                        catch (Exception e)
                        {
                            Logger.TraceError("Error while loading temporary transfer group from cache file {0}. Exception: {1}", file, e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("Error while loading temporary transfer groups from cache folder. Exception: {0}", e);
            }

            return transferConfig;
        }

        /// <summary>
        /// Binds the types a cache file holds (the transfer group configs written above and the
        /// types of their members) by name, whatever the assembly versions, and refuses any other.
        /// </summary>
        private sealed class CacheTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Each key is a full type name with its version details stripped, so lookups match
            /// across assembly versions. ToDictionary throws on a duplicate key, so adding a type
            /// whose stripped name is already listed makes the static initializer fail.
            /// </summary>
            private static readonly Dictionary<string, Type> s_cacheTypes = new[]
            {
                typeof(TransferGroupConfig), typeof(ImportGroupConfig), typeof(RestoreGroupConfig), typeof(object),
                typeof(TransferStreamConfig), typeof(ImportStreamConfig), typeof(List<TransferStreamConfig>), typeof(ImportStrategy),
                typeof(TransferGroup.Type), typeof(TransferGroup.StreamOwner), typeof(TransferGroup.StreamOwner[]),
                typeof(SequenceFilter), typeof(SequenceFilterFlags), typeof(DataRange<DateTime>), typeof(List<DataRange<DateTime>>), typeof(FieldRangeType),
                typeof(Entities.Entities.Application.VideoRestoreAction.Restore), typeof(Entities.Entities.VideoRestoreAction.Restore),
                typeof(List<Entities.Entities.Application.VideoRestoreAction.Restore>),
                typeof(Guid), typeof(List<Guid>), typeof(DayOfWeek), typeof(HashSet<DayOfWeek>), EqualityComparer<DayOfWeek>.Default.GetType(),
                typeof(TimeZoneInfo), typeof(TimeZoneInfo.AdjustmentRule), typeof(TimeZoneInfo.AdjustmentRule[]), typeof(TimeZoneInfo.TransitionTime)
            }.ToDictionary(type => WithoutVersions(type.FullName));

            /// <summary>
            /// The assembly name is ignored, so a type is matched only by its name.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (s_cacheTypes.TryGetValue(WithoutVersions(typeName), out var type))
                {
                    return type;
                }

                // Throwing here aborts the whole Deserialize call for that file, which the
                // per-file catch in LoadTransferGroupsFromCache then logs.
                throw new SerializationException($"Type {typeName} is not one a transfer group cache file holds.");
            }

            private static string WithoutVersions(string typeName)
            {
                return Regex.Replace(typeName, @", Version=[^\]]*", "");
            }
        }
    }
}
