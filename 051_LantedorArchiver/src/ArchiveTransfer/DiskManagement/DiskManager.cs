// The archiver's disk manager (missing from the first commit; written from the transfer
// manager's calls): the disk groups of the archive and of the backups, as the agent's
// configuration gives them, and the file allocator the transfers write through. A file is
// placed on the first enabled drive of the group of its camera (else the default group, else the
// first archive group) with room for it: under the drive's folder, camera folder, start time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Archiver.Database;
using Lantedor.VideoSurveillance.Archiving.DiskManagement.Messages;
using Microsoft.Ccr.Core;

namespace Lantedor.VideoSurveillance.Archiving.DiskManagement
{
    /// <summary>
    /// Allocate searches only the groups marked ArchiveStorage.
    /// </summary>
    public enum DiskGroupUsages
    {
        ArchiveStorage,
        BackupStorage,
    }

    /// <summary>
    /// Flag values that can be combined; DiskGroupManager.UnavailableReason only ever yields None
    /// or PathUnavailable.
    /// </summary>
    [Flags]
    public enum UnavailableReason
    {
        None = 0,
        PathUnavailable = 0x01,
        NotEnoughSpace = 0x02,
    }

    /// <summary>
    /// The per-camera entry of a drive group; Allocate matches EncoderId against the file's encoder
    /// to pick the group.
    /// </summary>
    public class XmlEncoderDiskInfo
    {
        public XmlEncoderDiskInfo(Guid encoderId, bool retentionEnabled, int retention, bool isDefault)
        {
            EncoderId = encoderId;
            RetentionEnabled = retentionEnabled;
            Retention = retention;
            IsDefault = isDefault;
        }

        public Guid EncoderId { get; }
        public bool RetentionEnabled { get; }
        public int Retention { get; }
        public bool IsDefault { get; }
    }

    /// <summary>
    /// The parameterless constructor and settable properties allow the drive to be filled in
    /// property by property.
    /// </summary>
    public class XmlDrive
    {
        public XmlDrive()
        {
        }

        public XmlDrive(string destinationDirectoryName, string filePath, uint minDriveSpace, bool local, bool enabled)
        {
            DestinationDirectoryName = destinationDirectoryName;
            FilePath = filePath;
            MinDriveSpace = minDriveSpace;
            Local = local;
            Enabled = enabled;
        }

        /// <summary>
        /// Allocate and DiskGroupManager use only DestinationDirectoryName and Enabled; an empty
        /// folder name makes a drive unusable in both.
        /// </summary>
        public string DestinationDirectoryName { get; set; }
        public string FilePath { get; set; }

        /// <summary>In megabytes.</summary>
        public uint MinDriveSpace { get; set; }
        public bool Local { get; set; }
        public bool Enabled { get; set; }
    }

    public class XmlDriveGroup
    {
        public static readonly Guid DefaultDiskGroupId = new Guid("{2D1E5BC6-7C11-4B49-9E1D-1B4A0A1E7E01}");

        public XmlDriveGroup()
        {
        }

        /// <summary>
        /// Null lists are replaced by empty ones, so Drives and AssociatedCameras can be enumerated
        /// without null checks.
        /// </summary>
        public XmlDriveGroup(Guid id, string name, List<XmlDrive> drives, List<XmlEncoderDiskInfo> associatedCameras)
        {
            Id = id;
            Name = name;
            Drives = drives ?? new List<XmlDrive>();
            AssociatedCameras = associatedCameras ?? new List<XmlEncoderDiskInfo>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<XmlDrive> Drives { get; set; } = new List<XmlDrive>();
        public List<XmlEncoderDiskInfo> AssociatedCameras { get; set; } = new List<XmlEncoderDiskInfo>();
    }

    public class DiskGroupManagerConfiguration
    {
        /// <summary>
        /// The constructor never sets Usage, so each group is ArchiveStorage until a caller changes
        /// it.
        /// </summary>
        public static readonly Guid BackupDiskGroupId = new Guid("{6B7C3A52-0F4E-4C0B-8A57-0C2E9D6B1F02}");

        public DiskGroupManagerConfiguration(XmlDriveGroup driveGroup, bool deleteOldFilesOnDiskFull, int protectedVideoThreshold, int unused,
            long deletionThreshold, long deletionStopThreshold, long minimumFreeSpace, bool enableCleanup, int retentionPeriod)
        {
            DriveGroup = driveGroup;
            DeleteOldFilesOnDiskFull = deleteOldFilesOnDiskFull;
            ProtectedVideoThreshold = protectedVideoThreshold;
            DeletionThreshold = deletionThreshold;
            DeletionStopThreshold = deletionStopThreshold;
            MinimumFreeSpace = minimumFreeSpace;
            EnableCleanup = enableCleanup;
            RetentionPeriod = retentionPeriod;
        }

        public XmlDriveGroup DriveGroup { get; }
        /// <summary>
        /// Id and AssociatedCameras read through to DriveGroup, so a null DriveGroup makes them
        /// throw.
        /// </summary>
        public Guid Id { get { return DriveGroup.Id; } }
        public List<XmlEncoderDiskInfo> AssociatedCameras { get { return DriveGroup.AssociatedCameras; } }
        public bool DeleteOldFilesOnDiskFull { get; }
        public int ProtectedVideoThreshold { get; }
        public long DeletionThreshold { get; }
        public long DeletionStopThreshold { get; }

        /// <summary>In bytes.</summary>
        public long MinimumFreeSpace { get; }
        public bool EnableCleanup { get; }
        public int RetentionPeriod { get; }
        /// <summary>
        /// Settable after construction; Allocate filters groups on it.
        /// </summary>
        public DiskGroupUsages Usage { get; set; }
        public bool EnablePeriodicCleanupTasks { get; set; }
    }

    public class DiskManagerConfiguration
    {
        public DiskManagerConfiguration(List<DiskGroupManagerConfiguration> driveGroups)
        {
            // A null list becomes empty, and Allocate then returns PathNotFound for every file.
            DriveGroups = driveGroups ?? new List<DiskGroupManagerConfiguration>();
        }

        public List<DiskGroupManagerConfiguration> DriveGroups { get; }
        /// <summary>
        /// Allocate falls back to this id when no group lists the file's camera.
        /// </summary>
        public Guid DefaultDiskGroup { get; set; } = XmlDriveGroup.DefaultDiskGroupId;
    }

    /// <summary>The state of one disk group: available when one of its enabled drives is there.</summary>
    public class DiskGroupManager
    {
        public DiskGroupManager(DiskGroupManagerConfiguration configuration)
        {
            Configuration = configuration;
        }

        public DiskGroupManagerConfiguration Configuration { get; }
        public Guid Id { get { return Configuration.Id; } }

        /// <summary>
        /// Each read checks the drives again, so the answer can change between calls.
        /// </summary>
        public bool IsGroupAvailable { get { return UnavailableReason == UnavailableReason.None; } }

        public UnavailableReason UnavailableReason
        {
            get
            {
                // One enabled drive whose folder exists or can be created is enough to make the
                // group available.
                return Configuration.DriveGroup.Drives.Any(d => d.Enabled && IsReachable(d.DestinationDirectoryName))
                    ? UnavailableReason.None
                    : UnavailableReason.PathUnavailable;
            }
        }

        private static bool IsReachable(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return false;
            try
            {
                // Creating the folder is the reachability test: it succeeds when the folder
                // already exists or can be made, and any exception counts as unreachable.
                System.IO.Directory.CreateDirectory(folder);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public sealed class DiskManager : IFileAllocator, IDisposable
    {
        /// <summary>
        /// Guards Configuration and m_managers, which Apply replaces together while Allocate and
        /// Managers read them from other threads.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly ISqlAccess m_databaseAccess;
        private readonly DispatcherQueue m_queue;
        private List<DiskGroupManager> m_managers;

        public DiskManager(DiskManagerConfiguration configuration, ISqlAccess databaseAccess, DispatcherQueue queue)
        {
            m_databaseAccess = databaseAccess;
            m_queue = queue;
            Apply(configuration);
        }

        public DiskManagerConfiguration Configuration { get; private set; }

        public bool IsStarted { get; private set; }

        public IReadOnlyList<DiskGroupManager> Managers
        {
            // Returns a copy taken under the lock, so callers can enumerate it while Apply
            // replaces the list.
            get { lock (m_lock) return m_managers.ToList(); }
        }

        private void Apply(DiskManagerConfiguration configuration)
        {
            lock (m_lock)
            {
                Configuration = configuration;
                // A new configuration builds fresh group managers; the old ones are dropped, not
                // updated.
                m_managers = configuration.DriveGroups.Select(g => new DiskGroupManager(g)).ToList();
            }
        }

        /// <summary>
        /// Start and stop only set the flag and return a result that is completed before the method
        /// returns.
        /// </summary>
        public IAsyncResult BeginStart(AsyncCallback callback, object state)
        {
            IsStarted = true;
            return Completed(callback, state);
        }

        /// <summary>
        /// The result must be the one BeginStart returned; any other type fails the cast.
        /// </summary>
        public void EndStart(IAsyncResult result)
        {
            ((AsyncResult)result).EndInvoke();
        }

        public IAsyncResult BeginStop(AsyncCallback callback, object state)
        {
            IsStarted = false;
            return Completed(callback, state);
        }

        public void EndStop(IAsyncResult result)
        {
            ((AsyncResult)result).EndInvoke();
        }

        /// <summary>A control message: a new configuration replaces the disk groups.</summary>
        public void ReceiveControlMessage(object message)
        {
            // Messages of any other type are ignored.
            var configurationMessage = message as SetDiskManagerConfigurationMessage;
            if (configurationMessage != null)
                Apply(configurationMessage.Configuration);
        }

        public IAsyncResult BeginAllocateArchiveFile(ExportedFileDescription description, ArchiverExportReasons reason, AsyncCallback callback, object state, string preferredFolder)
        {
            var result = new AsyncResult<ExportFilePathInfo>(callback, state);
            // Allocate runs on a thread-pool task; its return value or any exception it throws is
            // used to complete the result.
            Task.Run(() =>
            {
                try
                {
                    result.Complete(Allocate(description, reason, preferredFolder));
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                }
            });
            return result;
        }

        public ExportFilePathInfo EndAllocateArchiveFile(IAsyncResult asyncResult)
        {
            // Needs a result from BeginAllocateArchiveFile; any other type fails the cast.
            return ((AsyncResult<ExportFilePathInfo>)asyncResult).EndInvoke();
        }

        /// <summary>Where the file goes: see the class summary. PathNotFound when no group has a drive for it.</summary>
        public ExportFilePathInfo Allocate(ExportedFileDescription description, ArchiverExportReasons reason, string preferredFolder)
        {
            var usage = DiskGroupUsages.ArchiveStorage;
            DiskGroupManagerConfiguration group;
            lock (m_lock)
            {
                // Configuration is read under the lock, so a concurrent Apply cannot swap it
                // between the three lookups.
                var groups = Configuration.DriveGroups.Where(g => g.Usage == usage).ToList();
                // The order of choice is a group that lists the encoder, then the default group,
                // then the first archive group; with no archive groups, group is null.
                group = groups.FirstOrDefault(g => g.AssociatedCameras.Any(c => c.EncoderId == description.EncoderId))
                        ?? groups.FirstOrDefault(g => g.Id == Configuration.DefaultDiskGroup)
                        ?? groups.FirstOrDefault();
            }
            var folder = preferredFolder;
            // A preferred folder skips the drive choice and the free-space check entirely.
            if (string.IsNullOrEmpty(folder))
            {
                // Only the first enabled drive with a folder is tried; a full drive does not move
                // the file to the next one.
                var drive = group == null ? null : group.DriveGroup.Drives.FirstOrDefault(d => d.Enabled && !string.IsNullOrEmpty(d.DestinationDirectoryName));
                if (drive == null)
                    return new ExportFilePathInfo(ExportFilePathStatus.PathNotFound, null, false);
                folder = drive.DestinationDirectoryName;
                // The check runs only when MinimumFreeSpace is set; with 1,000,000 required and a
                // 500,000 file, the drive needs at least 1,500,000 free.
                if (group.MinimumFreeSpace > 0 && FreeSpace(folder) < group.MinimumFreeSpace + description.FileSize)
                    return new ExportFilePathInfo(ExportFilePathStatus.NotEnoughSpace, null, false);
            }
            // The path is folder, then the encoder id, then the UTC start time as year, month and
            // day, an underscore, hours, minutes and seconds; the extension is .eg64 for an
            // encrypted file and .g64 otherwise.
            var path = Path.Combine(folder, description.EncoderId.ToString(), description.StartTime.ToUniversalTime().ToString("yyyyMMdd_HHmmss") + (description.IsEncrypted ? ".eg64" : ".g64"));
            // The camera folder is created so the writer can open the file without making folders
            // itself.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new ExportFilePathInfo(ExportFilePathStatus.Succeeded, path, false);
        }

        private static long FreeSpace(string folder)
        {
            try
            {
                System.IO.Directory.CreateDirectory(folder);
                // The free space of the volume holding the folder is read; the folder is created
                // first so the path resolves.
                return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(folder))).AvailableFreeSpace;
            }
            catch (Exception)
            {
                // When the space cannot be read, the maximum value makes the free-space check in
                // Allocate pass.
                return long.MaxValue;
            }
        }

        private static IAsyncResult Completed(AsyncCallback callback, object state)
        {
            var result = new AsyncResult(callback, state);
            // The result is completed before it is returned, so EndStart and EndStop can be called
            // at once.
            result.Complete((object)null, true);
            return result;
        }

        public void Dispose()
        {
            // Only the started flag is cleared; the managers and configuration stay as they are.
            IsStarted = false;
        }
    }
}

namespace Lantedor.VideoSurveillance.Archiving.DiskManagement.Messages
{
    /// <summary>Hands the disk manager a new configuration.</summary>
    public class SetDiskManagerConfigurationMessage
    {
        /// <summary>
        /// Handing this message to ReceiveControlMessage replaces every disk group at once.
        /// </summary>
        public SetDiskManagerConfigurationMessage(DiskManagerConfiguration configuration)
        {
            Configuration = configuration;
        }

        public DiskManagerConfiguration Configuration { get; }
    }
}
