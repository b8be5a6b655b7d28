/*
 * Round-trips the three kinds of transfer group config through the on-disk cache, and checks that
 * a cached file holding an unexpected type is left out on load. The constructor points the shared
 * static cache path at a fresh temporary folder. Dispose restores the previous path and deletes
 * the folder, so each test instance works in its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lantedor.Archiver.ArchiveTransfer.Cache;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Entities;
using Xunit;
using Restore = Lantedor.Archiver.Entities.Entities.VideoRestoreAction.Restore;

namespace Tests.Archiver
{
    /// <summary>
    /// 051's cache of temporary transfer groups (one file a group, written when the group is made
    /// and read back at the agent's start).
    /// </summary>
    public sealed class TransferGroupCacheTests : IDisposable
    {
        /// <summary>
        /// This field initializer runs before the constructor, so it captures the path as it was
        /// before the constructor replaces it.
        /// </summary>
        private readonly string m_savedPath = GlobalArchiveTransferContext.TransferGroupCachePath;
        /// <summary>
        /// The folder is created while the field is initialised, so it exists before the cache path
        /// points at it.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TransferGroupCacheTests_" + Guid.NewGuid().ToString("N"))).FullName;

        public TransferGroupCacheTests()
        {
            GlobalArchiveTransferContext.TransferGroupCachePath = m_folder;
        }

        public void Dispose()
        {
            GlobalArchiveTransferContext.TransferGroupCachePath = m_savedPath;
            // Deleting recursively removes every cached group file the test wrote.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void The_cached_groups_are_read_back_and_a_file_holding_another_type_is_refused()
        {
            // The reader is used both to write each group's file and to load all cached groups
            // back.
            var cache = new TransferGroupCacheReader();
            // A zone with a summer time rule (Mono's own zones' rules do not read back, with or without a binder).
            var zone = TimeZoneInfo.CreateCustomTimeZone("Lobby", TimeSpan.FromHours(-5), "Lobby", "Lobby", "Lobby summer", new[] { TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2000, 1, 1), DateTime.MaxValue.Date, TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 2, DayOfWeek.Sunday), TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 11, 1, DayOfWeek.Sunday)) });
            // The entity carries a schedule, a time range and one stream with an owner, so that
            // each can be checked after the round trip.
            var entity = new TransferGroup { Guid = Guid.NewGuid(), Name = "Nightly", TransferType = TransferGroup.Type.ArchiveTransfer, ArchiveSources = { Guid.NewGuid() } };
            entity.Config.Schedule.UseDaysOfWeek = true;
            entity.Config.Schedule.m_selectedDays.Add(DayOfWeek.Monday);
            entity.Config.Criterias.AbsoluteRanges.Add(new Lantedor.DataRange<DateTime>(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow));
            entity.Streams.Add(new TransferGroup.Stream { Uri = "rtsp://127.0.0.1/Live/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N"), CameraName = "Lobby",
                Timezone = zone, Owners = new[] { new TransferGroup.StreamOwner(Guid.NewGuid(), false) } });
            var group = new TransferGroupConfig(entity.Guid, entity.Name, null);
            // UpdateFrom copies the entity's streams, schedule and criteria into the config that
            // is cached.
            group.UpdateFrom(entity);
            // ImportGroupConfig is not public, so it is created by reflection. The argument order
            // must match its constructor exactly, or Activator throws.
            var import = (ITransferGroupConfig)Activator.CreateInstance(typeof(TransferGroupConfig).Assembly.GetType("Lantedor.Archiver.ArchiveTransfer.Common.ImportGroupConfig"),
                "Import", Guid.NewGuid(), new List<TransferStreamConfig> { new ImportStreamConfig { StreamId = "clip.g64", Timezone = TimeZoneInfo.Utc, ImportStrategy = ImportStrategy.Import } }, false, "Lobby");
            var restore = (ITransferGroupConfig)Activator.CreateInstance(typeof(TransferGroupConfig).Assembly.GetType("Lantedor.Archiver.ArchiveTransfer.Common.RestoreGroupConfig"),
                "Restore", Guid.NewGuid(), new List<TransferStreamConfig> { new TransferStreamConfig { StreamId = "backup.g64x" } },
                new List<Lantedor.Archiver.Entities.Entities.Application.VideoRestoreAction.Restore> { new Restore("backup.g64x", DateTime.MinValue, DateTime.MaxValue, -1) });
            // Each config is written to the cache as its own file.
            foreach (var written in new[] { group, import, restore })
                cache.AddTransferGroupToCache(written);

            // The loaded configs are keyed by Id, so a group loaded twice would throw here.
            var read = cache.LoadTransferGroupsFromCache().ToDictionary(config => config.Id);
            // Comparing the ToString output of each written and loaded config checks all three
            // kinds in one assertion.
            Assert.Equal(new[] { group.ToString(), import.ToString(), restore.ToString() }, new[] { group.Id, import.Id, restore.Id }.Select(id => read[id].ToString()));
            var stream = read[group.Id].Streams.Single();
            // HasSameRules compares the offset and adjustment rules, so the custom zone must
            // survive serialisation, not only its id.
            Assert.True(zone.HasSameRules(stream.Timezone));
            Assert.Equal(entity.Streams[0].Owners[0].OwnerId, stream.Owners.Single().OwnerId);
            Assert.Equal(DayOfWeek.Monday, read[group.Id].DaysOfWeek.Single());
            Assert.Equal(ImportStrategy.Import, read[import.Id].Streams.Single().ImportStrategy);
            DateTime start, end;
            read[restore.Id].GetTimeRange("backup.g64x", out start, out end);
            // The restore's open end, DateTime.MaxValue, is read back unchanged.
            Assert.Equal(DateTime.MaxValue, end);

            // A group whose file holds a framework type where its lock object stood is not read back.
            var other = new TransferGroupConfig(Guid.NewGuid(), "Other", null);
            // A Version object replaces the lock object, so the file is written with a framework
            // type where the lock object stood.
            typeof(TransferGroupConfig).GetField("m_lock", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(other, new Version(1, 0));
            cache.AddTransferGroupToCache(other);
            Assert.DoesNotContain(cache.LoadTransferGroupsFromCache(), config => config.Id == other.Id);
        }
    }
}
