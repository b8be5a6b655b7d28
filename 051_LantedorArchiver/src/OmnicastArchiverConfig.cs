/*
 * Holds the settings of one archiver agent, carries them as a data contract or as a Base64 blob,
 * and renders them into the Omnicast persistence XML. Disk, DiskList and EncoderDiskInfo describe
 * the storage layout: each DiskList groups disks and lists the cameras assigned to it with their
 * retention. GetChanges compares this instance with another and ORs together
 * ArchiverAgentConfigChanges flags naming the parts that differ. ToOmnicastXml walks the
 * properties through private Add methods that open and close nested folders on one shared writer,
 * so every AddFolder must stay paired with its EndFolder in order. Key file paths and logging
 * values are not stored; they are derived on each read from files beside the executable and from
 * the shared ArchiverAgentConfiguration defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.OmnicastSerialization;
using Lantedor.IO;
using Lantedor.Net;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Internal.Calendar;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Marked both [Serializable] and DataContract. Only members with DataMember enter the data
    /// contract. IncludeProtectedVideoInRetentionPeriod, ServerCertificate and
    /// NetworkPhysicalAddress have none, and the MAC address travels as text through the private
    /// NetworkPhysicalAddressString.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmnicastArchiverConfig
    {
        #region Public Types

        /// <summary>
        /// One disk to record videos.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public class Disk : IEquatable<Disk>, IComparable<Disk>
        {
            #region Construction

            /// <summary>
            /// Leaves DiskName and Path null, both flags false and MinDiskSpace 0. AddDiskGroup
            /// reads both strings without null checks, so they must be filled before the disk is
            /// written out.
            /// </summary>
            public Disk()
            {
            }

            /// <summary>
            /// Shorthand for a disk that is both local and enabled.
            /// </summary>
            public Disk(string diskname, string path, uint mindiskspace)
                : this(diskname, path, mindiskspace, true, true)
            {
            }

            public Disk(string diskname, string path, uint mindiskspace, bool local, bool enabled)
            {
                DiskName = diskname;
                Path = path;
                MinDiskSpace = mindiskspace;
                Local = local;
                Enabled = enabled;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Name of the disk.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public string DiskName { set; get; }

            /// <summary>
            /// Enabled/Disabled.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public bool Enabled { set; get; }

            /// <summary>
            /// Indicates if it's a Local drive.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public bool Local { set; get; }

            /// <summary>
            /// Minimum disk space left to allow recording.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public uint MinDiskSpace { set; get; }

            /// <summary>
            /// Path (c:\, e:\folder, \\192.168.1.2\folder1)
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public string Path { set; get; }

            #endregion

            #region IComparable Interface Members
            /// <summary>
            /// Orders by DiskName and falls back to Path when the name is null, then to the empty
            /// string. For example, a disk with no name and Path "E:\x" sorts as "E:\x". The string
            /// comparison is culture-sensitive.
            /// </summary>
            public int CompareTo(Disk other)
            {
                return (DiskName ?? Path ?? string.Empty).CompareTo(other.DiskName ?? other.Path ?? string.Empty);
            }
            #endregion

            #region IEquatable Interface Members
            /// <summary>
            /// All five properties must match. Strings are compared with ==, which is ordinal and
            /// case-sensitive, so "d:\" and "D:\" count as different disks and would mark the disk
            /// groups as changed.
            /// </summary>
            public bool Equals(Disk other)
            {
                if (other == null)
                {
                    return false;
                }
                if (DiskName != other.DiskName
                    || Enabled != other.Enabled
                    || Local != other.Local
                    || MinDiskSpace != other.MinDiskSpace
                    || Path != other.Path)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Anything that is not a Disk becomes null through the cast, so the typed overload
            /// returns false for it.
            /// </summary>
            public override bool Equals(object obj)
            {
                return Equals(obj as Disk);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            #endregion
        }

        // DiskList
        /// <summary>
        /// List of all the disks allocated to this Archiver Agent.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public class DiskList : IEquatable<DiskList>, IComparable<DiskList>, IDiskGroup
        {
            #region Construction

            /// <summary>
            /// Both lists are created here and their setters are private, so after construction
            /// they are never null and are filled in place rather than replaced.
            /// </summary>
            public DiskList()
            {
                AssociatedCameras = new List<EncoderDiskInfo>();
                Disks = new List<Disk>();
            }
            #endregion

            #region Public Properties

            [System.Runtime.Serialization.DataMember]
            public List<EncoderDiskInfo> AssociatedCameras { get; private set; }

            [System.Runtime.Serialization.DataMember]
            public List<Disk> Disks { get; private set; }

            /// <summary>
            /// Guid of this Disk Collection.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public Guid Guid { get; set; }

            /// <summary>
            /// Name of this Disk Collection.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public string Name { get; set; }

            #endregion

            #region IComparable Interface Members
            /// <summary>
            /// Orders by Name only; Guid, disks and cameras do not affect the order.
            /// </summary>
            public int CompareTo(DiskList other)
            {
                return Name.CompareTo(other.Name);
            }
            #endregion

            #region IEquatable Interface Members
            /// <summary>
            /// Works in two stages: the Guid, name and disk comparison in EqualsWithoutCameras
            /// first, then the camera associations. A group whose disks match but whose cameras
            /// differ is therefore unequal here, yet equal for IsDiskGroupsSame.
            /// </summary>
            public bool Equals(DiskList other)
            {
                if (other == null)
                {
                    return false;
                }
                if (!EqualsWithoutCameras(other))
                {
                    return false;
                }
                if (!AssociatedCameras.ListEquals(other.AssociatedCameras, true))
                {
                    return false;
                }
                return true;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as DiskList);
            }

            /// <summary>
            /// Compares identity and disks but not cameras. IsDiskGroupsSame uses it so that a
            /// camera-only edit does not raise the DiskGroups flag and can be reported as
            /// CameraAssociationsOnly instead.
            /// </summary>
            public bool EqualsWithoutCameras(DiskList other)
            {
                if (other == null || Guid != other.Guid || Name != other.Name)
                {
                    return false;
                }
                if (!Disks.ListEquals(other.Disks, false, false))
                {
                    return false;
                }
                return true;
            }
            #endregion

            #region IDiskGroup Members

            /// <summary>
            /// Exposes the camera list to IDiskGroup users as boxed objects. A new array is built
            /// on each call, so changing that array leaves AssociatedCameras untouched. Returns
            /// null only if the list is null.
            /// </summary>
            public object[] GetEncoderDiskInfos()
            {
                return AssociatedCameras == null ? null : AssociatedCameras.Cast<object>().ToArray();
            }
            #endregion

            /// <summary>
            /// Hashes on Guid alone. Lists that are equal under Equals always share a Guid, so
            /// equal lists hash the same.
            /// </summary>
            public override int GetHashCode()
            {
                return Guid.GetHashCode();
            }
        }

        /// <summary>
        /// List of cameras associated with a disk list
        /// </summary>
        [System.Runtime.Serialization.DataContract]
        public class EncoderDiskInfo : IEquatable<EncoderDiskInfo>, IComparable<EncoderDiskInfo>, IEncoderDiskInfo
        {
            #region Public Properties

            /// <summary>
            /// Guid of the camera; the constructor stores its cameraId argument here.
            /// </summary>
            [System.Runtime.Serialization.DataMember]
            public Guid EncoderId { get; set; }

            [System.Runtime.Serialization.DataMember]
            public int Retention { get; set; }

            [System.Runtime.Serialization.DataMember]
            public bool RetentionEnabled { get; set; }

            #endregion

            #region Construction
            /// <summary>
            /// Maps cameraId onto EncoderId. The other two values are stored as given, with no
            /// range check on retention.
            /// </summary>
            public EncoderDiskInfo(Guid cameraId, bool retentionEnabled, int retention)
            {
                EncoderId = cameraId;
                RetentionEnabled = retentionEnabled;
                Retention = retention;
            }
            #endregion

            #region IComparable Interface Members
            /// <summary>
            /// Orders by camera Guid only.
            /// </summary>
            public int CompareTo(EncoderDiskInfo other)
            {
                return EncoderId.CompareTo(other.EncoderId);
            }
            #endregion

            #region IEquatable Interface Members
            /// <summary>
            /// All three values must match. A retention change on the same camera therefore makes
            /// two items unequal, and that is what IsAssociatedCamerasSame detects through
            /// ListEquals.
            /// </summary>
            public bool Equals(EncoderDiskInfo other)
            {
                if (other == null)
                {
                    return false;
                }
                return EncoderId == other.EncoderId
                       && RetentionEnabled == other.RetentionEnabled
                       && Retention == other.Retention;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as EncoderDiskInfo);
            }

            /// <summary>
            /// Hashes on EncoderId. Equal items always share it, so hashing stays consistent with
            /// Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return EncoderId.GetHashCode();
            }
            #endregion
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// MAC of the first network interface, read once when the type loads. Every new instance
        /// takes it as its NetworkPhysicalAddress until that is overwritten.
        /// </summary>
        private static readonly PhysicalAddress DefaultPhysicalNetwork;
        /// <summary>
        /// Directory holding the key files and the key generator; set once by the static
        /// constructor.
        /// </summary>
        private static readonly string ExecutablePath;
        /// <summary>
        /// Both file names are resolved against ExecutablePath. Encryption counts as configured
        /// only when both files exist there, see EncryptionDefaultValues.
        /// </summary>
        private const string InitialDigestName = "fingerprint.bin";
        private const string PrivateKeyName = "private.bin";
        private const string EncryptionKeyGenerator = "EncryptionKeyGenerator.exe";
        /// <summary>
        /// Written as "Version" in the archiver folder of the XML.
        /// </summary>
        private const int StreamingVersion = 283929;

        /// <summary>
        /// Not a data member. It starts empty and changes only through SetClientCertificate or
        /// SetClientCertificateThumbprint.
        /// </summary>
        private string m_clientCertificateThumbprint = string.Empty;

        #endregion

        #region Construction

        /// <summary>
        /// The assembly location can yield an empty directory, for instance when Location is empty.
        /// In that case the process's current directory is used. Indexing the interface array needs
        /// at least one network interface. With none, the access throws and the type fails to
        /// initialize.
        /// </summary>
        static OmnicastArchiverConfig()
        {
            string executablePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            if (string.IsNullOrEmpty(executablePath))
            {
                executablePath = System.Environment.CurrentDirectory;
            }

            ExecutablePath = executablePath;

            DefaultPhysicalNetwork = NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress();
        }

        /// <summary>
        /// Both constructors share InitializeProperties, so the defaults are the same however the
        /// object is built.
        /// </summary>
        public OmnicastArchiverConfig()
        {
            InitializeProperties();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private OmnicastArchiverConfig(SerializationConstructor sc)
        {
            // Gives this constructor the same defaults as the public one.
            InitializeProperties();
        }

        /// <summary>
        /// DiskGroups, LocatorEndPoints, EdgeTransfer and TelnetConfiguration start non-null
        /// because GetChanges, ToOmnicastXml and the Add methods dereference them without null
        /// checks.
        /// </summary>
        private void InitializeProperties()
        {
            ArchiveFileLength = 20;
            ArchiveFileSize = 20;
            ProtectedVideoThreshold = 25;
            ArchivingLoadThreshold = 80;
            ArchiveFileSizeEnabled = false;
            ArchivingEnabled = true;
            DefaultAutomaticCleanup = true;
            DefaultRetentionPeriod = 30;
            SystemEventsLifetime = 90;
            NbArchivingThread = 10;
            DeleteUnusedBufferTimerInMin = 0;
            EdgeRecordingSupported = false;
            // 104857600 is 100 × 1024 × 1024.
            TransferMaxBandwidth = 104857600; //100 Mb by default
            ArchiveEncryption = false;
            EdgeTransfer = new EdgeTransfer();
            EdgeTransferStatus = new EdgeTransferStatus();
            DiskGroups = new List<DiskList>();
            BackupFolderPath = null;
            EnableAutomaticBackupCleanup = false;
            DeleteOldestFiles = false;
            // Instance and name must stay non-null: IsDbInstanceSame calls Equals on them, and
            // AddArchivers writes them without substitution. User and password are left null here.
            DatabaseConfiguration = new DatabaseConfigurationXml()
            {
                DatabaseInstance = @"(local)\sqlexpress",
                DatabaseName = "Archiver",
            };
            // Every instance shares the static default address until a caller or deserialized data
            // replaces it.
            NetworkPhysicalAddress = DefaultPhysicalNetwork;
            TelnetConfiguration = new TelnetConfiguration();

            ArchivingPriority = 1;
            IsPrimaryArchiver = true;

            // Copied from the shared agent configuration at creation. After that it changes only
            // through its setter.
            IncludeProtectedVideoInRetentionPeriod = Common.ArchiverAgentConfiguration.Default.IncludeProtectedVideoInRetentionPeriod;

            LocatorEndPoints = new List<string>();
            LocatorCertificate = String.Empty;
        }
        #endregion

        #region Public Properties

        [System.Runtime.Serialization.DataMember]
        public string AdvancedSettings { set; get; }

        [System.Runtime.Serialization.DataMember]
        public Guid AgentId { set; get; }

        [System.Runtime.Serialization.DataMember]
        public bool ArchiveEncryption { set; get; }

        [System.Runtime.Serialization.DataMember]
        public uint ArchiveFileLength { set; get; }

        [System.Runtime.Serialization.DataMember]
        public uint ArchiveFileSize { set; get; }

        [System.Runtime.Serialization.DataMember]
        public bool ArchiveFileSizeEnabled { set; get; }

        [System.Runtime.Serialization.DataMember]
        public bool ArchivingEnabled { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int ArchivingLoadThreshold { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int ArchivingPriority { set; get; }

        [System.Runtime.Serialization.DataMember()]
        public string BackupFolderPath { get; set; }

        [System.Runtime.Serialization.DataMember()]
        public int BackupRetentionPeriod { get; set; }

        /// <summary>
        /// Not serialized; rebuilt on every read. The "N" format gives 32 hex digits with no
        /// hyphens. For example, with CachePath "C:\Cache" the result is
        /// "C:\Cache\ConfigPersistence\" followed by those digits.
        /// </summary>
        public string ConfigPersistenceFolder
        {
            get
            {
                return Path.Combine(ArchiverAgentConfiguration.Default.CachePath, "ConfigPersistence", AgentId.ToString("N"));
            }
        }

        [System.Runtime.Serialization.DataMember()]
        public IDatabaseConfiguration DatabaseConfiguration { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool DefaultAutomaticCleanup { set; get; }

        /// <summary>
        /// First group in the list, or null when the list is empty. List order therefore decides
        /// which group is the default.
        /// </summary>
        public DiskList DefaultDiskGroup
        {
            get
            {
                return !DiskGroups.Any()
                    ? null
                    : DiskGroups[0];
            }
        }

        [System.Runtime.Serialization.DataMember]
        public uint DefaultRetentionPeriod { set; get; }

        [System.Runtime.Serialization.DataMember()]
        public bool DeleteOldBackupFilesOnDiskFull { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool DeleteOldestFiles { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int DeleteUnusedBufferTimerInMin { set; get; }

        /// <summary>
        /// The setter is private, so callers edit the list in place. Order matters:
        /// IsAssociatedCamerasSame pairs groups by index, and DefaultDiskGroup takes index 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<DiskList> DiskGroups { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool EdgeRecordingSupported { set; get; }

        [System.Runtime.Serialization.DataMember]
        public EdgeTransfer EdgeTransfer { set; get; }

        [System.Runtime.Serialization.DataMember]
        public EdgeTransferStatus EdgeTransferStatus { set; get; }

        [System.Runtime.Serialization.DataMember()]
        public bool EnableAutomaticBackupCleanup { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool EnableEdgePlaybackRequests { set; get; }

        [System.Runtime.Serialization.DataMember]
        public bool EnableThumbnailsRequests { set; get; }

        [System.Runtime.Serialization.DataMember]
        public bool EnableArchiveConsolidation { set; get; }

        /// <summary>
        /// Checks the disk on every read, so the value can flip from true to false once both files
        /// appear, for example after CreateEncryptionKeys has run. With encryption off it is true
        /// whether or not the files exist.
        /// </summary>
        public bool EncryptionDefaultValues
        {
            // If encryption is disabled, we consider the encryption options to be at their default value
            get
            {
                string initialDigestPath = Path.Combine(ExecutablePath, InitialDigestName);
                string privateKeyPath = Path.Combine(ExecutablePath, PrivateKeyName);
                return !ArchiveEncryption || !File.Exists(initialDigestPath) || !File.Exists(privateKeyPath);
            }
        }

        [System.Runtime.Serialization.DataMember]
        public string HostName { set; get; }

        /// <summary>
        /// Not a data member. It is still compared in IsAdvanceConfigurationSame.
        /// </summary>
        public bool IncludeProtectedVideoInRetentionPeriod { get; set; }

        /// <summary>
        /// Returns an empty string whenever EncryptionDefaultValues is true, so the XML carries a
        /// path only when encryption is on and both files exist.
        /// </summary>
        public string InitialDigestPath
        {
            // We don't need the setter.
            get
            {
                return EncryptionDefaultValues ? string.Empty : Path.Combine(ExecutablePath, InitialDigestName);
            }
        }

        [System.Runtime.Serialization.DataMember]
        public bool IsPrimaryArchiver { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int LimitArchivingEnc { set; get; }

        [System.Runtime.Serialization.DataMember]
        public string LocatorCertificate { set; get; }

        [System.Runtime.Serialization.DataMember]
        public List<string> LocatorEndPoints { set; get; }

        [System.Runtime.Serialization.DataMember]
        public Guid LocatorId { set; get; }

        /// <summary>
        /// Number of days for keeping the log.
        /// </summary>
        public int LogDaysToKeep
        {
            // Read live from the shared configuration, not stored per instance.
            get
            {
                return ArchiverAgentConfiguration.Default.LogDaysToKeep;
            }
        }

        /// <summary>
        /// Directory where log files should reside.
        /// </summary>
        public string LogFolder
        {
            // Joins the sanitized role name, an underscore and the first 8 characters of AgentId
            // in its default hyphenated form. For example, sanitized role "Arch1" with id
            // "3f2504e0-4f89-..." gives the subfolder "Arch1_3f2504e0" under ArchiverLogPath.
            get
            {
                return Path.Combine(ArchiverAgentConfiguration.Default.ArchiverLogPath,
                    string.Format("{0}{1}{2}", RoleName.SanitizeAll("").ToString(), "_", AgentId.ToString().Substring(0, 8)));
            }
        }

        /// <summary>
        /// Maximum number of line per file.
        /// </summary>
        public int LogMaxLine
        {
            get
            {
                return ArchiverAgentConfiguration.Default.LogMaxLine;
            }
        }

        /// <summary>
        /// Log file prefix.
        /// </summary>
        public string LogPrefix
        {
            // Unlike LogFolder, this uses RoleName as stored, without sanitizing it. For example,
            // prefix "Log", role "Main" and id "3f2504e0-..." give "LogMain_3f2504e0_". A null
            // RoleName formats as an empty string.
            get
            {
                return
                    string.Format("{0}{1}{2}{3}{4}", ArchiverAgentConfiguration.Default.LogPrefix, RoleName, "_",
                        AgentId.ToString().Substring(0, 8), "_");
            }
        }

        /// <summary>
        /// Write log in log file.
        /// </summary>
        public int LogWriteLogFile
        {
            // The writer receives the flag as 1 or 0 rather than a boolean.
            get
            {
                return ArchiverAgentConfiguration.Default.LogWriteLogFile ? 1 : 0;
            }
        }

        [System.Runtime.Serialization.DataMember]
        public int MaxArchiverEnd { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int NbArchivingThread { set; get; }

        [System.Runtime.Serialization.DataMember]
        public Guid Network { set; get; }

        /// <summary>
        /// Kept out of the data contract; NetworkPhysicalAddressString carries it instead.
        /// GetChanges and GetMacAddress dereference it, so it must not be null.
        /// </summary>
        public PhysicalAddress NetworkPhysicalAddress { set; get; }

        /// <summary>
        /// Same rule as InitialDigestPath: empty unless encryption is on and both key files exist.
        /// </summary>
        public string PrivateKeyPath
        {
            // We don't need the setter.
            get
            {
                return EncryptionDefaultValues ? string.Empty : Path.Combine(ExecutablePath, PrivateKeyName);
            }
        }

        [System.Runtime.Serialization.DataMember]
        public int ProtectedVideoThreshold { set; get; }

        [System.Runtime.Serialization.DataMember]
        public Guid RoleId { set; get; }

        [System.Runtime.Serialization.DataMember]
        public string RoleName { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int RtspPort { set; get; }

        [System.Runtime.Serialization.DataMember]
        public bool SecureCommunication { set; get; }


        [System.Runtime.Serialization.DataMember]
        public Guid ServerId { set; get; }

        /// <summary>
        /// Not a data member. SetClientCertificate fills it with the Base64 of the certificate's
        /// raw DER bytes. GetChanges compares it only when both sides are non-empty.
        /// </summary>
        public string ServerCertificate { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int SystemEventsLifetime { set; get; }

        [System.Runtime.Serialization.DataMember]
        public TelnetConfiguration TelnetConfiguration { set; get; }

        [System.Runtime.Serialization.DataMember]
        public int TransferMaxBandwidth { set; get; }

        /// <summary>
        /// String form of NetworkPhysicalAddress, so the address can appear in the data contract.
        /// The getter dereferences the address, and the setter rebuilds it through
        /// PhysicalAddressExtensions.SafeTryParse.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private string NetworkPhysicalAddressString
        {
            get
            {
                return NetworkPhysicalAddress.ToString();
            }

            set
            {
                NetworkPhysicalAddress = PhysicalAddressExtensions.SafeTryParse(value);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Create the initial digest and private key, if needed.
        /// </summary>
        /// <returns>True if succesful (or if not needed); or false if there was a problem.</returns>
        public bool CreateEncryptionKeys()
        {
            // Stays false unless the generator was found, started and exited within 1000 ms. The
            // exit code is not examined.
            bool returnValue = false;

            // Runs the generator only while the key files are not considered present.
            if (EncryptionDefaultValues)
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = Path.Combine(ExecutablePath, EncryptionKeyGenerator);
                // If the generator is missing next to the executable, nothing starts and the
                // method returns false.
                if (File.Exists(psi.FileName))
                {
                    // This value allows to specify the working directory for the process that will be started.
                    psi.WorkingDirectory = ExecutablePath;

                    // Indicates whether the process should be started in a new window.
                    psi.CreateNoWindow = true;

                    // Starts the tool without loading the user's profile.
                    psi.LoadUserProfile = false;

                    // Indicates whether to use the operating system shell to start the process.
                    psi.UseShellExecute = false;

                    // Starts the process in a hidden window.
                    psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                    // Start can return null, hence the check before waiting.
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);

                    if (p != null)
                    {
                        // Waits until the executable exits.
                        returnValue = p.WaitForExit(1000);
                    }
                }
            }

            return returnValue;
        }

        public ArchiverAgentConfigChanges GetChanges(OmnicastArchiverConfig config)
        {
            // Starts from None and ORs in one flag per area that differs. One property can raise
            // several flags; for example, a RtspPort change from 554 to 555 sets both
            // StreamProvider and VideoTransfer.
            ArchiverAgentConfigChanges changes = ArchiverAgentConfigChanges.None;
            if (!IsDbInstanceSame(config))
            {
                // A different database instance, name, user or password affects every part that
                // uses the database, so four flags are raised together.
                changes |= ArchiverAgentConfigChanges.Database | ArchiverAgentConfigChanges.Archiver | ArchiverAgentConfigChanges.StreamProvider | ArchiverAgentConfigChanges.VideoTransfer;
            }

            if (!IsDbConfigurationSame(config))
            {
                changes |= ArchiverAgentConfigChanges.Database;
            }

            if (!IsAdvanceConfigurationSame(config))
            {
                changes |= ArchiverAgentConfigChanges.Archiver;
            }

            // The two outcomes exclude each other. A disk or group change raises DiskGroups, and
            // only when the disks match are cameras checked for CameraAssociationsOnly.
            if (!IsDiskGroupsSame(config.DiskGroups))
            {
                changes |= ArchiverAgentConfigChanges.DiskGroups;
            }
            else
            {
                ApplicationEntity ae;
                // Reaching this branch means both group lists already matched, which meets the
                // equal-length precondition of IsAssociatedCamerasSame. The built
                // ApplicationEntity is discarded here.
                if (!IsAssociatedCamerasSame(config, out ae))
                {
                    changes |= ArchiverAgentConfigChanges.CameraAssociationsOnly;
                }
            }

            // Any of these values reaching the stream provider differs. NetworkPhysicalAddress and
            // TelnetConfiguration further down must be non-null on this side.
            if (!RtspPort.Equals(config.RtspPort) ||
                !LocatorEndPoints.ListEquals(config.LocatorEndPoints, true, false) ||
                !string.Equals(LocatorCertificate, config.LocatorCertificate) ||
                !SecureCommunication.Equals(config.SecureCommunication) ||
                !NetworkPhysicalAddress.Equals(config.NetworkPhysicalAddress) ||
                TransferMaxBandwidth != config.TransferMaxBandwidth ||
                !EnableEdgePlaybackRequests.Equals(config.EnableEdgePlaybackRequests)
                )
            {
                changes |= ArchiverAgentConfigChanges.StreamProvider;
            }

            // Compared only when both sides hold a certificate. Going from empty to a value, or
            // the reverse, raises no flag here.
            if (!string.IsNullOrEmpty(ServerCertificate) &&
                !string.IsNullOrEmpty(config.ServerCertificate))
            {
                if (ServerCertificate != config.ServerCertificate)
                {
                    changes |= ArchiverAgentConfigChanges.StreamProvider;
                }
            }

            // Both the primary role and the priority feed the ArchivingPriority flag.
            if (!IsPrimaryArchiver.Equals(config.IsPrimaryArchiver) ||
                !ArchivingPriority.Equals(config.ArchivingPriority))
            {
                changes |= ArchiverAgentConfigChanges.ArchivingPriority;
            }

            // A null on exactly one side counts as a change. When both are null, neither branch
            // fires.
            if (EdgeTransfer == null && config.EdgeTransfer != null
                || EdgeTransfer != null && config.EdgeTransfer == null)
            {
                changes = changes | ArchiverAgentConfigChanges.EdgeTransfer;
            }
            else if (EdgeTransfer != null && !EdgeTransfer.Equals(config.EdgeTransfer))
            {
                changes |= ArchiverAgentConfigChanges.EdgeTransfer;
            }

            if (!EnableThumbnailsRequests.Equals(config.EnableThumbnailsRequests))
            {
                changes |= ArchiverAgentConfigChanges.ThumbnailQuery;
            }

            // Overlaps the StreamProvider check: TransferMaxBandwidth, RtspPort and the other
            // values here raise VideoTransfer as well.
            if (BackupFolderPath != config.BackupFolderPath ||
                TransferMaxBandwidth != config.TransferMaxBandwidth ||
                BackupRetentionPeriod != config.BackupRetentionPeriod ||
                DeleteOldBackupFilesOnDiskFull != config.DeleteOldBackupFilesOnDiskFull ||
                EnableAutomaticBackupCleanup != config.EnableAutomaticBackupCleanup ||
                RtspPort != config.RtspPort ||
                IsPrimaryArchiver != config.IsPrimaryArchiver ||
                AdvancedSettings != config.AdvancedSettings)
            {
                changes |= ArchiverAgentConfigChanges.VideoTransfer;
            }

            // TelnetConfiguration must be non-null on this side.
            if (!TelnetConfiguration.Equals(config.TelnetConfiguration))
            {
                changes |= ArchiverAgentConfigChanges.Telnet;
            }

            return changes;
        }

        /// <summary>
        /// Also compares the derived encryption properties. Both instances look at the same files
        /// under the one static ExecutablePath, so those values can differ only when
        /// ArchiveEncryption itself differs.
        /// </summary>
        public bool IsAdvanceConfigurationSame(OmnicastArchiverConfig config)
        {
            if (ArchiveEncryption != config.ArchiveEncryption
                || ArchiveFileLength != config.ArchiveFileLength
                || ArchiveFileSize != config.ArchiveFileSize
                || ArchiveFileSizeEnabled != config.ArchiveFileSizeEnabled
                || ArchivingEnabled != config.ArchivingEnabled
                || DefaultAutomaticCleanup != config.DefaultAutomaticCleanup
                || DefaultRetentionPeriod != config.DefaultRetentionPeriod
                || DeleteOldestFiles != config.DeleteOldestFiles
                || EncryptionDefaultValues != config.EncryptionDefaultValues
                || InitialDigestPath != config.InitialDigestPath
                || LimitArchivingEnc != config.LimitArchivingEnc
                || MaxArchiverEnd != config.MaxArchiverEnd
                || NbArchivingThread != config.NbArchivingThread
                || PrivateKeyPath != config.PrivateKeyPath
                || ProtectedVideoThreshold != config.ProtectedVideoThreshold
                || ArchivingLoadThreshold != config.ArchivingLoadThreshold
                || SystemEventsLifetime != config.SystemEventsLifetime
                || AdvancedSettings != config.AdvancedSettings
                || EnableEdgePlaybackRequests != config.EnableEdgePlaybackRequests
                || IncludeProtectedVideoInRetentionPeriod != config.IncludeProtectedVideoInRetentionPeriod)
                return false;
            return true;
        }

        public bool IsAssociatedCamerasSame(OmnicastArchiverConfig config, out ApplicationEntity application)
        {
            // The entity is built and returned through the out parameter whatever the result. It
            // carries this AgentId and the other config's groups.
            var value = new ApplicationEntity { Guid = AgentId, DiskGroups = new List<IDiskGroup>() };
            application = value;
            var result = true;

            // Add all disk groups, including any association changes,
            // and determine if anyting else has changed.
            for (var i = 0; i < config.DiskGroups.Count; ++i)
            {
                // Indexes this instance's DiskGroups by the other config's count, so this list
                // must be at least that long. The loop does not stop at the first mismatch, so
                // every group still gets added.
                if (!DiskGroups[i].AssociatedCameras.ListEquals(config.DiskGroups[i].AssociatedCameras, true))
                {
                    result = false;
                }

                // Takes the groups from the passed config, so the entity reflects the new camera
                // associations.
                value.DiskGroups.Add(config.DiskGroups[i]);
            }

            return result;
        }

        /// <summary>
        /// All nine database maintenance settings must match. BackupFolder is compared with Equals,
        /// so it must be non-null on this side.
        /// </summary>
        public bool IsDbConfigurationSame(OmnicastArchiverConfig config)
        {
            return DatabaseConfiguration.AutomaticBackupFileCount == config.DatabaseConfiguration.AutomaticBackupFileCount
                && DatabaseConfiguration.AutomaticBackupFrequency == config.DatabaseConfiguration.AutomaticBackupFrequency
                && DatabaseConfiguration.AutomaticBackupTime == config.DatabaseConfiguration.AutomaticBackupTime
                && DatabaseConfiguration.BackupFolder.Equals(config.DatabaseConfiguration.BackupFolder)
                && DatabaseConfiguration.DatabaseUsageAsPercentage == config.DatabaseConfiguration.DatabaseUsageAsPercentage
                && DatabaseConfiguration.EnableAutomaticBackup == config.DatabaseConfiguration.EnableAutomaticBackup
                && DatabaseConfiguration.NotifyDatabaseUsage == config.DatabaseConfiguration.NotifyDatabaseUsage
                && DatabaseConfiguration.NotifyDiskSpace == config.DatabaseConfiguration.NotifyDiskSpace
                && DatabaseConfiguration.RemainingGb == config.DatabaseConfiguration.RemainingGb;
        }

        public bool IsDbInstanceSame(OmnicastArchiverConfig config)
        {
            // The instance and name must be non-null on this side, while the user and password
            // may be null, as AddArchivers allows.
            return DatabaseConfiguration.DatabaseInstance.Equals(config.DatabaseConfiguration.DatabaseInstance)
                && DatabaseConfiguration.DatabaseName.Equals(config.DatabaseConfiguration.DatabaseName)
                && string.Equals(DatabaseConfiguration.DatabaseUser, config.DatabaseConfiguration.DatabaseUser)
                && string.Equals(DatabaseConfiguration.DatabasePassword, config.DatabaseConfiguration.DatabasePassword);
        }

        /// <summary>
        /// Determine if the current disk groups are the same as the ones provided
        /// </summary>
        public bool IsDiskGroupsSame(List<DiskList> diskGroups)
        {
            // ignore the group association with camera, it will be handled separately
            return
                DiskGroups.ListEquals(diskGroups, true, false, dg => dg.EqualsWithoutCameras);
        }

        /// <summary>
        /// Serialize this object to a Base64 string.
        /// </summary>
        public string Serialize()
        {
            // Encodes the Serializer output as Base64. Deserialize reverses this.
            return Convert.ToBase64String(Serializer.Serialize(this));
        }

        /// <summary>
        /// Set client certificate
        /// </summary>
        public void SetClientCertificate(X509Certificate2 certificate)
        {
            // A null certificate is ignored, keeping the previous thumbprint and
            // ServerCertificate.
            if (certificate != null)
            {
                m_clientCertificateThumbprint = certificate.Thumbprint;
                // Stores the certificate's full DER encoding as Base64, while the thumbprint is
                // kept separately in the field.
                ServerCertificate = Convert.ToBase64String(certificate.RawData);
            }
        }

        /// <summary>
        /// Return client certificate thumbprint, NOT its encoded form
        /// </summary>
        public string GetClientCertificateThumbprint()
        {
            // Returns whatever was last stored; empty until one of the setters runs.
            return m_clientCertificateThumbprint;
        }

        /// <summary>
        /// Setter
        /// </summary>
        public void SetClientCertificateThumbprint(string certificateThumbprint)
        {
            // Changes only the thumbprint; ServerCertificate keeps its value.
            m_clientCertificateThumbprint = certificateThumbprint;
        }

        /// <summary>
        /// Convert to Omnicast Archiver settings
        /// </summary>
        public string ToOmnicastXml()
        {
            // Everything is appended to one StringBuilder, and the Add calls below must nest
            // correctly. Each AddFolder has a matching EndFolder with the same key, and the root
            // folder closes last.
            StringBuilder stringBuilder = new StringBuilder();
            var writer = new Common.OmniPersistenceXmlWriter(stringBuilder);
            writer.AddFolder("OmnicastArchiverConfig");
            writer.AddValue("ApplicationGUID", AgentId);
            writer.AddValue("DirectoryName", "");
            writer.AddValue("LogFolder", LogFolder);
            // NicMAC is written as a binary value taken from the string form of
            // NetworkPhysicalAddress.
            writer.AddValueBin("NicMAC", GetMacAddress());
            writer.AddValue("LogWriteLogFile", LogWriteLogFile);
            writer.AddValue("LogPrefix", LogPrefix);
            writer.AddValue("LogMaxLine", LogMaxLine);
            writer.AddValue("LogDaysToKeep", LogDaysToKeep);
            // The per-agent archiver folder, including its disk groups and camera distribution.
            AddArchivers(writer);
            AddTelnet(writer);
            // Valid advanced settings are written three times: inside this AdvancedSettings
            // folder, again directly under the root just below, and once more inside the agent
            // folder by AddArchivers.
            writer.AddFolder("AdvancedSettings");
            AddAdvancedSettings(writer);
            writer.EndFolder("AdvancedSettings");
            AddAdvancedSettings(writer);
            writer.EndFolder("OmnicastArchiverConfig");
            return stringBuilder.ToString();
        }

        private void AddAdvancedSettings(Common.OmniPersistenceXmlWriter writer)
        {
            // Parses the AdvancedSettings string again on every call, so each of the three passes
            // writes the same items.
            foreach (var item in XmlAdvancedSettings.Deserialize(AdvancedSettings))
            {
                string cleanname = item.Name.Trim();
                try
                {
                    //Validate with W3C Name rules
                    XmlConvert.VerifyName(cleanname);
                    writer.AddValue(cleanname, item.Value);
                }
                catch
                {
                    // Any exception from name validation or from the write skips just that item.
                    // For example, " Foo " is trimmed to "Foo" and written, while "1abc" is
                    // dropped because an XML name cannot start with a digit.
                    continue;
                }
            }
        }

        /// <summary>
        /// Deserialize a Base64 string and create a new ArchiverConfig object.
        /// </summary>
        public static OmnicastArchiverConfig Deserialize(string omnicastConfig)
        {
            // Reverses Serialize. Input that is not valid Base64 makes Convert.FromBase64String
            // throw a FormatException before the Serializer is reached.
            return Serializer.Deserialize<OmnicastArchiverConfig>(Convert.FromBase64String(omnicastConfig));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the agent folder nested as Archivers, then AgentId. This holds storage,
        /// retention, database, disk group, edge transfer and camera settings, closed in reverse
        /// order at the end.
        /// </summary>
        private void AddArchivers(Common.OmniPersistenceXmlWriter writer)
        {
            // Arch folder
            writer.AddFolder("Archivers");
            writer.AddFolder(AgentId);

            writer.AddValue("ArchiveEncryption", this.ArchiveEncryption);
            // The unsigned settings are cast to int for the writer. Values above int.MaxValue
            // would wrap negative.
            writer.AddValue("ArchiveFileLength", (int)this.ArchiveFileLength);
            writer.AddValue("ArchiveFileSize", (int)this.ArchiveFileSize);
            writer.AddValue("ArchiveFileSizeEnabled", this.ArchiveFileSizeEnabled);
            writer.AddValue("ConfigPersistenceFolder", ConfigPersistenceFolder);

            writer.AddValue("DefaultAutomaticCleanup", this.DefaultAutomaticCleanup);
            writer.AddValue("DefaultRetentionPeriod", (int)this.DefaultRetentionPeriod);
            writer.AddValue("DeleteOldestFiles", this.DeleteOldestFiles);

            // The deletion thresholds come from the shared agent configuration, not from this
            // instance.
            writer.AddValue("DeletionThreshold", (int)ArchiverAgentConfiguration.Default.DeletionThreshold);
            writer.AddValue("DeletionThresholdMinimum", (int)ArchiverAgentConfiguration.Default.DeletionThresholdMinimum);

            writer.AddValue("EncryptionDefaultValues", this.EncryptionDefaultValues);
            writer.AddValue("InitialDigestPath", this.InitialDigestPath);

            writer.AddValue("LimitArchivingEnc", this.LimitArchivingEnc);
            writer.AddValue("MaxArchiverEnd", this.MaxArchiverEnd);
            writer.AddValue("NbArchivingThread", this.NbArchivingThread);
            writer.AddValue("PrivateKeyPath", this.PrivateKeyPath);
            writer.AddValue("ProtectedVideoThreshold", this.ProtectedVideoThreshold);
            writer.AddValue("ArchivingLoadThreshold", this.ArchivingLoadThreshold);
            writer.AddValue("IncludeProtectedVideoInRetentionPeriod", ArchiverAgentConfiguration.Default.IncludeProtectedVideoInRetentionPeriod);

            writer.AddValue("SystemEventsLifetime", this.SystemEventsLifetime);
            // Converts minutes to milliseconds: 5 minutes gives 5 × 60 × 1000 = 300000. The
            // default 0 stays 0.
            writer.AddValue("DeleteUnusedBufferTimer", this.DeleteUnusedBufferTimerInMin * 60 * 1000);

            writer.AddValue("UploadBandwidth", this.TransferMaxBandwidth);

            writer.AddValue("ExcessiveExpirationHours", ArchiverAgentConfiguration.Default.MaxAllowedExcessRetentionHours);
            writer.AddValue("ExcessiveExpirationHoursAcceptDelay", ArchiverAgentConfiguration.Default.HoursBeforeExcessRetentionHoursAreAccepted);

            // The unprotection delay is written in its own binary encoding; see
            // AddVideoUnprotectingDelay.
            AddVideoUnprotectingDelay(writer);

            // Add role Db
            writer.AddValue("DataSourceServer", DatabaseConfiguration.DatabaseInstance);
            writer.AddValue("DataSourceName", DatabaseConfiguration.DatabaseName);
            // A null user or password is written as an empty string.
            writer.AddValue("DataSourceUserName", DatabaseConfiguration.DatabaseUser ?? string.Empty);
            writer.AddValue("DataSourcePassword", DatabaseConfiguration.DatabasePassword ?? string.Empty);

            writer.AddValue("DataSourceVersion", 560003); // Lantedor.Configuration.DatabaseSchemaVersions.LastValue
            writer.AddValue("DataSourceRoleType", 32); // ServerTypeFlags.ArchiveAgent

            writer.AddValue("ArchivingEnabled", this.ArchivingEnabled);

            writer.AddValue("Version", StreamingVersion);

            // Disk groups must be written before the camera distribution, which refers to them by
            // Guid.
            AddDiskGroup(writer);

            // Serialize this only in the primary archiver agent
            if (IsPrimaryArchiver)
            {
                // EdgeTransfer must be non-null here, because AddEdgeTransfer reads its members
                // directly. AddEdgeTransferStatus checks for null itself.
                AddEdgeTransfer(writer);
                AddEdgeTransferStatus(writer);
            }

            AddCameraDistribution(writer);
            AddAdvancedSettings(writer);

            // Arch folders
            writer.EndFolder(AgentId);
            writer.EndFolder("Archivers");
        }

        private void AddCameraDistribution(Common.OmniPersistenceXmlWriter writer)
        {
            // When no group has any camera, the EncoderDiskInfo folder is omitted entirely rather
            // than written empty.
            if (!DiskGroups.SelectMany(dg => dg.AssociatedCameras).Any())
            {
                return;
            }

            writer.AddFolder("EncoderDiskInfo");
            foreach (DiskList diskList in DiskGroups)
            {
                // Groups without cameras get no folder.
                if (diskList.AssociatedCameras.Count == 0)
                    continue;

                writer.AddFolder(diskList.Guid);
                for (int cameraIndex = 0; cameraIndex < diskList.AssociatedCameras.Count; cameraIndex++)
                {
                    EncoderDiskInfo info = diskList.AssociatedCameras[cameraIndex];
                    // Camera folders are numbered from 0, unlike disk folders, which start at 1.
                    writer.AddFolder(cameraIndex);
                    writer.AddValue("_ListItemGuid_", info.EncoderId);
                    writer.AddValue("Retention", info.Retention);
                    writer.AddValue("RetentionEnabled", info.RetentionEnabled);
                    writer.EndFolder(cameraIndex);
                }

                writer.EndFolder(diskList.Guid);
            }

            writer.EndFolder("EncoderDiskInfo");

        }

        private void AddDiskGroup(Common.OmniPersistenceXmlWriter writer)
        {
            // One folder per group, keyed by its Guid, each holding a Disk folder of numbered
            // entries.
            writer.AddFolder("DiskGroup");
            foreach (DiskList diskList in DiskGroups)
            {
                writer.AddFolder(diskList.Guid);
                writer.AddValue("DiskGroupName", diskList.Name);
                writer.AddFolder("Disk");

                // Disk folders are numbered from 1, so the list index is i - 1. For example, the
                // first disk goes into folder 1.
                for (int i = 1; i <= diskList.Disks.Count; ++i)
                {
                    Disk curDisk = diskList.Disks[i - 1];
                    writer.AddFolder(i);

                    string diskName = curDisk.DiskName;
                    string path = curDisk.Path;

                    // Sanitize the role name and append it to the path if the path does not end in it
                    string roleName = RoleName.SanitizeAll("") as string;

                    // Appends the sanitized role name unless the path already ends with it. For
                    // example, Path "D:\Video" with role "Arch1" becomes "D:\Video\Arch1", while
                    // "D:\Video\Arch1" is kept as is. Path must be non-null.
                    if (!curDisk.Path.EndsWith(roleName))
                    {
                        path = System.IO.Path.Combine(curDisk.Path, roleName);
                    }

                    // DiskName must be non-empty, since its last character is read. A trailing
                    // backslash is added when missing, so "D:" becomes "D:\" and "D:\" stays
                    // unchanged.
                    if (diskName[diskName.Length - 1] != '\\')
                    {
                        diskName = diskName + "\\";
                    }

                    writer.AddValue("DiskName", diskName);
                    // Flags are written as 1 or 0, and MinDiskSpace is cast to int.
                    writer.AddValue("Enabled", curDisk.Enabled ? 1 : 0);
                    writer.AddValue("Local", curDisk.Local ? 1 : 0);
                    writer.AddValue("MinDiskSpace", (int)curDisk.MinDiskSpace);
                    writer.AddValue("Path", path);

                    writer.EndFolder(i);
                }

                writer.EndFolder("Disk");
                writer.EndFolder(diskList.Guid);
            }

            writer.EndFolder("DiskGroup");
        }

        private void AddEdgeTransfer(Common.OmniPersistenceXmlWriter writer)
        {
            writer.AddFolder("EdgeTransfer");

            writer.AddValue("SimultaneousDownload", EdgeTransfer.SimultaneousDownload);
            writer.AddValue("XML", EdgeTransfer.XML);

            writer.AddFolder("EdgeTransferEncoderList");
            // The edge encoder list is stored as a single binary value inside its own folder.
            writer.AddValueBin("EdgeTransferEncoderList", EdgeTransfer.OmnicastEdgeEncodersSerialized());
            writer.EndFolder("EdgeTransferEncoderList");

            writer.AddFolder("EdgeTransferGroupList");

            foreach (IEdgeTransferGroup etg in EdgeTransfer.EdgeTransferGroups)
            {
                writer.AddFolder(etg.GroupKey);

                // The "B" format writes the Guid with braces, for example "{3f2504e0-...}". The
                // folder key is the Guid itself.
                writer.AddValue("GroupKey", etg.GroupKey.ToString("B"));
                writer.AddValue("GroupName", etg.GroupName);
                writer.AddValue("GroupSimultaneousDownload", etg.GroupSimultaneousDownload);
                writer.AddValue("AllBlnValues", etg.AllBlnValues);
                writer.AddValue("BufferLast", etg.BufferLast);
                // TricklingDelay is written under the name Hysteresis.
                writer.AddValue("Hysteresis", etg.TricklingDelay);
                writer.AddValue("NbTimeInterval", etg.NbTimeInterval);
                writer.AddValue("RecordAfterEventTime", etg.RecordAfterEventTime);
                writer.AddValue("RecordBeforeEventTime", etg.RecordBeforeEventTime);
                // The schedule time goes through OmnicastSerializer and is written as a binary
                // value.
                writer.AddValueBin("ScheduleConfigTime", OmnicastSerializer.DateTimeToBinarySerializedHighTime(etg.ScheduleConfigTime));
                writer.AddValue("ScheduleTimeUnit", etg.ScheduleTimeUnit);
                writer.AddValue("TimeIntervalFromHour", etg.TimeIntervalFromHour);
                writer.AddValue("TimeIntervalFromMin", etg.TimeIntervalFromMin);
                writer.AddValue("TimeIntervalFromSec", etg.TimeIntervalFromSec);
                writer.AddValue("TimeIntervalOption", etg.TimeIntervalOption);
                writer.AddValue("TimeIntervalStartHour", etg.TimeIntervalStartHour);
                writer.AddValue("TimeIntervalStartMin", etg.TimeIntervalStartMin);
                writer.AddValue("TimeIntervalStartSec", etg.TimeIntervalStartSec);
                writer.AddValue("TimeIntervalToHour", etg.TimeIntervalToHour);
                writer.AddValue("TimeIntervalToMin", etg.TimeIntervalToMin);
                writer.AddValue("TimeIntervalToSec", etg.TimeIntervalToSec);
                writer.AddValue("TimeIntervalUnit", etg.TimeIntervalUnit);

                writer.EndFolder(etg.GroupKey);
            }

            writer.EndFolder("EdgeTransferGroupList");

            writer.EndFolder("EdgeTransfer");
        }

        private void AddEdgeTransferStatus(Common.OmniPersistenceXmlWriter writer)
        {
            // Nothing is written when there is no status object or its encoder list is empty.
            if (EdgeTransferStatus == null ||
                !EdgeTransferStatus.EdgeTransferEncoderStatusList.Any())
            {
                return;
            }

            writer.AddFolder("EdgeTransferStatus");

            writer.AddValue("XML", EdgeTransferStatus.XML);

            writer.AddFolder("EdgeTransferStatusEncoderList");
            // The encoder status list is written as one binary value.
            writer.AddValueBin("EdgeTransferStatusList", EdgeTransferStatus.EdgeTransferEncoderStatusListOmniSerialized());
            writer.EndFolder("EdgeTransferStatusEncoderList");

            writer.EndFolder("EdgeTransferStatus");
        }

        private void AddTelnet(Common.OmniPersistenceXmlWriter writer)
        {
            writer.AddFolder("Telnet");

            writer.AddValue("Enabled", TelnetConfiguration.Enabled ? 1 : 0);
            writer.AddValue("InactivityTimeout", 300000); // Fixed to 5 minutes in ms
            writer.AddValue("MaxConnectionCount", 1); // Fixed to 1.
            // The decrypted form of the password, not the stored encrypted one, goes into the
            // output.
            writer.AddValue("Password", TelnetConfiguration.TelnetEncryptedPassword.DecryptedPassword);
            // Port is cast to int for the writer.
            writer.AddValue("Port", (int)TelnetConfiguration.Port);
            writer.AddValue("RemoteConnectionEnabled", 1); // Fixed to enabled.

            writer.EndFolder("Telnet");
        }

        private void AddVideoUnprotectingDelay(Common.OmniPersistenceXmlWriter writer)
        {
            // Read from the shared configuration in minutes.
            int delay = ArchiverAgentConfiguration.Default.VideoUnprotectionDelayInMinute;

            // We need to ensure that the delay will not impact negatively the video retainment timing
            // Since we will remove the protection before the automatic cleanup process, accurate retention retainment period
            // cannot be met for protected files. So the unprotected delay cannot be negative.
            if (delay < 0)
            {
                // A negative value, for example -5, becomes 0.
                delay = 0;
            }

            // - ToString("x2") generate a hexadecimal string with 2 characters.
            var binaryFormat = BitConverter.GetBytes(delay * TimeSpan.TicksPerMinute);
            // Ticks are computed as a long, so GetBytes returns 8 bytes in machine byte order.
            // Each byte becomes two uppercase hex digits. For example, 1 minute is 600000000
            // ticks, or 0x23C34600, which on a little-endian machine gives "0046C32300000000".
            var value = string.Join(string.Empty, binaryFormat.Select(x => x.ToString("x2").ToUpperInvariant()));

            writer.AddValueBin("VideoUnprotectionDelay", value);
        }

        /// <summary>
        /// Get MAC address of the network interface.
        /// </summary>
        /// <returns>MAC address as string in hexdecimal format separated by '-'.</returns>
        private string GetMacAddress()
        {
            // Same text as NetworkPhysicalAddress.ToString(). It throws if the address is null.
            return NetworkPhysicalAddress.ToString();
        }

        #endregion
    }
}
