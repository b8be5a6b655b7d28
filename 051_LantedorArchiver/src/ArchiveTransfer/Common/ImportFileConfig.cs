using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Lantedor.StreamMapping;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Archiver.Entities;
using System.Collections;
using Lantedor.Archiver.Entities.Entities.Application.VideoRestoreAction;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Holds a reference to a file to import.
    /// </summary>
    [Serializable]
    [SuppressMessage("CodeQuality", "S1104:Fields should not have public accessibility", Justification = "Serialization of this class causes contracts to break")]
    public class ImportStreamConfig : TransferStreamConfig
    {
        /// <summary>
        /// DateTime parsing is ambiguous and sometimes will consider a date as UTC when it is actually local. In those cases, we want to bypass that interpretation.
        /// </summary>
        public bool AssumeDatesAsLocal { get; set; }
    }


    /// <summary>
    /// Group of Files to Import
    ///
    /// This has no true correlation to the schedule for importing,
    /// it just makes it easier working with a collection of files to import
    /// </summary>
    [Serializable]    
    internal class ImportGroupConfig : ITransferGroupConfig
    {
        /// <summary>
        /// list of folders AND files to import.
        /// </summary>
        [SuppressMessage("CodeQuality", "S1104:Fields should not have public accessibility", Justification = "Serialization of this class causes contracts to break")]
        readonly List<TransferStreamConfig> m_listImports;

        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<TransferGroupConfigUpdatedEventArgs> ConfigUpdated;
        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamAdded;
        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamModified;
        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamRemoved;

        /// <summary>
        /// The group's protection expiration date .
        /// </summary>
        public DateTime ProtectionEnd { get; set; }

        /// <summary>
        /// List of archives sources from which to transfer the footage.
        /// </summary>
        public List<Guid> ArchiveSources { get; private set; }

        /// <summary>
        /// The type of transfer group.
        /// </summary>
        public TransferGroup.Type ArchiveTransferType { get { return TransferGroup.Type.ImportDatabaseRoleSpecific; } }

        /// <summary>
        /// The days of the week for which footage is transferred.
        /// </summary>
        public HashSet<DayOfWeek> DaysOfWeek { get; private set; }

        /// <summary>
        /// If true, the import file will be deleted once processed. Set this to false for replicated importer
        /// </summary>
        public bool DeleteFileOnSuccess { get; private set; }

        /// <summary>
        /// The name of the collection to import into.
        /// </summary>
        public string CollectionName { get; private set; }

        /// <summary>
        /// For this type of transfer group no delay between 2 iterations is needed because the user is importing a file he already has
        /// on his system so time is not a problem.
        /// </summary>
        public TimeSpan Frequency { get { return TimeSpan.MinValue; } }

        /// <summary>
        /// Group identifier.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// This type of service is never persistent
        /// </summary>
        public bool IsPersistent { get { return false; } }

        /// <summary>
        /// Ignored for this type of group.
        /// </summary>
        public string Certificate { get; set; }

        /// <summary>
        /// For this type of transfer group we need to import the whole file which can be anywhere from 1 to 3 hours long so we need
        /// to configure this.
        /// </summary>
        public TimeSpan MaxDuration
        {
            // MaxValue means the whole file is imported in a single pass, with no per-iteration
            // cap.
            get { return TimeSpan.MaxValue; }
        }

        /// <summary>
        /// Won't be used for this type of transfer group.
        /// </summary>
        public int MinutesToIgnore
        {
            get { return 0; }
        }

        /// <summary>
        /// Group's friendly name.
        /// </summary>
        public string Name { get; private set; }
        
        /// <summary>
        /// Because the group by design will import the whole file and will not wait for the file to grow over time we can use this
        /// settings without worrying. When self is true we need to stop the service completly after the import is done and it's not productive
        /// to have to stop the service each time.
        /// </summary>
        public bool OnlyOnce { get { return false; } }

        /// <summary>
        /// the unmapped guid of the requesting owner
        /// </summary>
        public Guid RequestingUser { get; private set; }

        /// <summary>
        /// Not relevant for Media Router.
        /// </summary>
        public Guid RoleId { get { return Guid.Empty; } }

        /// <summary>
        /// Sequence filter to query.
        /// </summary>
        public SequenceFilter SequenceFilter { get; set; }

        /// <summary>
        /// The simultaneous download is not necessary for this type of group because there is only one file which can be anywhere from 1 to 3 hours long.
        /// </summary>
        public int SimultaneousDownload { get { return 1; } }

        /// <summary>
        /// Start the import right away.
        /// </summary>
        public bool StartOnConnection { get { return true; } }

        /// <summary>
        /// The start time of the group.
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// A list of files to import.
        /// </summary>
        public IEnumerable<ITransferStreamConfig> Streams
        {
            get { return m_listImports; }
        }

        /// <summary>
        /// Not applicable to a single import.
        /// </summary>
        public bool UseDaysOfWeek { get { return false; } }

        /// <summary>
        /// Not applicable to a single import.
        /// </summary>
        public int WaitTimeOnConnection { get { return 0; } }
        
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ImportGroupConfig(string friendlyName, Guid groupId, List<TransferStreamConfig> listImports, bool deleteFileOnSuccess, string collectionName)
        {
            // StartTime is set in UTC when the object is built, not when the import actually
            // starts.
            StartTime = DateTime.UtcNow;
            Name = friendlyName;
            Id = groupId;
            // The caller's list is stored as is, without a copy, so AddStream and RemoveStream
            // change the same list the caller holds.
            m_listImports = listImports;
            SequenceFilter = new SequenceFilter();
            ArchiveSources = new List<Guid>();
            DaysOfWeek = new HashSet<DayOfWeek>();
            DeleteFileOnSuccess = deleteFileOnSuccess;
            CollectionName = collectionName;
            Certificate = string.Empty;
        }
        #endregion

        /// <summary>
        /// Get the string representation of the transfer.
        /// </summary>
        public override string ToString()
        {
            var toReturn = new StringBuilder();
            toReturn.AppendFormat("Group Name:        {0}\r\n", Name);
            toReturn.AppendFormat("Id:                {0}\r\n", Id);
            toReturn.AppendFormat("TransferType:      {0}\r\n", ArchiveTransferType);
            toReturn.AppendFormat("StartTime:         {0}\r\n", StartTime);
            return toReturn.ToString();
        }


        /// <summary>
        /// Not Supported for this type group
        /// </summary>
        /// <param name="transferGroup">Update from this transfer group</param>
        public void UpdateFrom(TransferGroup transferGroup)
        {
        }

        /// <summary>
        /// Get the start and end time we're interested in from the transfer group
        /// </summary>
        /// <param name="streamId">The stream id for which we want the time range</param>
        /// <param name="startTime">Where the start time will be returned</param>
        /// <param name="endTime">Where the end time will be returned</param>
        public void GetTimeRange(string streamId, out DateTime startTime, out DateTime endTime)
        {
            startTime = DateTime.MinValue;
            endTime = DateTime.MaxValue;
        }

        /// <summary>
        /// Adds the new file into the list of files to be processed by the Import Transfer
        /// </summary>
        /// <param name="newFileToImport">Import that will be part of the group of imports</param>
        /// <returns></returns>
        public bool AddStream(TransferStreamConfig newFileToImport)
        {
            // Stream ids are compared ignoring case, using the current culture, so two paths that
            // differ only in case count as one file.
            var isUnique = Streams.All(stream => !string.Equals(stream.StreamId, newFileToImport.StreamId, StringComparison.CurrentCultureIgnoreCase));
            if (isUnique)
            {
                // A duplicate is not added, and StreamAdded is not raised here in either case.
                m_listImports.Add(newFileToImport);
            }
            return isUnique;;
        }

        /// <summary>
        /// Removes the files that have the path from the collection
        /// </summary>
        /// <param name="filePath">File path to match</param>
        public void RemoveStream(string filePath)
        {
            // Raises StreamRemoved once for each matching entry, from inside the predicate, before
            // RemoveAll takes the entries out of the list.
            m_listImports.RemoveAll(file =>
                                        {
                                            bool mustBeRemoved = String.Equals(file.StreamId, filePath, StringComparison.CurrentCultureIgnoreCase);
                                            if (mustBeRemoved)
                                            {
                                                StreamRemoved.Raise(this, new StreamEventArgs(file));
                                            }
                                            return mustBeRemoved;
                                        });

        }

        /// <summary>
        /// Create from a list of importFileConfig
        /// </summary>
        public void CreateStreams()
        {
            // Raises StreamAdded for every file already in the list; calling it again raises the
            // events again.
            m_listImports.ForEach(file => StreamAdded.Raise(this, new StreamEventArgs(file)));
        }

        /// <summary>
        /// Never called; it only refers to each event.
        /// </summary>
        private void UnusedEvents()
        {
            ConfigUpdated.Raise(this, new TransferGroupConfigUpdatedEventArgs(Id));

            StreamAdded.Raise(this, new StreamEventArgs((TransferStreamConfig)null));
            StreamModified.Raise(this, new StreamEventArgs((TransferStreamConfig)null));
            StreamRemoved.Raise(this, new StreamEventArgs((TransferStreamConfig)null));
        }
    }
    /// <summary>
    /// Class to hold the configuration
    /// </summary>
    /// <remarks>
    /// This is not necessary for when restoring from the list of files to restore.
    /// </remarks>
    [Serializable]
    internal class RestoreGroupConfig : ITransferGroupConfig
    {
        /// <summary>
        /// All the streams to restore
        /// </summary>
        readonly List<TransferStreamConfig> m_listRestores;

        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<TransferGroupConfigUpdatedEventArgs> ConfigUpdated;
        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamAdded;
        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamModified;
        /// <inheritDoc />
        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamRemoved;

        #region Property

        /// <summary>
        /// List of archives sources from which to transfer the footage.
        /// </summary>
        public List<Guid> ArchiveSources { get; private set; }

        /// <summary>
        /// Restore transfer type
        /// </summary>
        public TransferGroup.Type ArchiveTransferType { get { return TransferGroup.Type.Restore; } }

        /// <summary>
        /// The list of Day of Week for which we want to transfer footage, used in conjunction with the Date Range.
        /// </summary>
        public HashSet<DayOfWeek> DaysOfWeek { get; private set; }

        /// <summary>
        /// Only imports support delete on sequence by sequence, the user only chooses between archiving or importing on the last sequence.
        /// We'll leave files failures and allow the admin to finish up the import when it is convenient for him.
        /// </summary>
        public bool DeleteFileOnSuccess { get { return false; } }

        /// <summary>
        /// The list of FilesToRestore 
        /// </summary>
        public List<Restore> FilesToRestore { get; private set; }

        /// <summary>
        /// The number of minutes between 2 iterations of self-updates (not relevant for XML configuration);
        /// </summary>
        public TimeSpan Frequency { get { return TimeSpan.MinValue; } }

        /// <summary>
        /// Group identifier.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// This config doesn't support save to XML
        /// </summary>
        public bool IsPersistent { get; set; }

        /// <summary>
        /// Ignored for this type of group.
        /// </summary>
        public string Certificate { get; set; }

        /// <summary>
        /// The amount of time to be transferred for each iteration (another option besides frequency with the exception that here it is measured 
        /// in amounts of data rather than in seconds) (not relevant for XML configuration, restore's duration it's determine by the source files)
        /// </summary>
        public TimeSpan MaxDuration
        {
            // Restores take their time span from each file's own range through GetTimeRange, not
            // from this cap.
            get { return TimeSpan.MaxValue; } // we ignore this for restore from EventToVideoAlarmAction Xml files. 
        }

        /// <summary>
        /// The time before we consider a file for archiving (position it X minutes before the current file). (not relevant for XML configuration);
        /// </summary>
        public int MinutesToIgnore
        {
            get { return 0; } // we ignore this for restore from EventToVideoAlarmAction Xml files. 
        }

        /// <summary>
        /// A descriptive name for the restore operation.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// We should never set this restore service to run once
        /// </summary>
        public bool OnlyOnce { get { return false; } }

        /// <summary>
        /// The group's protection expiration date.
        /// </summary>
        public DateTime ProtectionEnd { get; set; }

        /// <summary>
        /// The role the import transfer belongs to (always overriden by each stream)
        /// </summary>
        public Guid RoleId { get { return Guid.Empty; } }

        /// <summary>
        /// The range of sequences we select for the restore.
        /// </summary>
        public SequenceFilter SequenceFilter { get; set; }

        /// <summary>
        /// Number of files copied simultaneously (not relevant for XML configuration for restore since we must do sequences one by one in order);
        /// </summary>
        public int SimultaneousDownload { get { return 1; }  } // no simultaneous download for restore from EventToVideoAlarmAction Xml files. 

        /// <summary>
        /// If the schedule allows it, start archiving immediately.  Important for the GUI only.
        /// </summary>
        public bool StartOnConnection
        {
            get { return false; }
        }

        /// <summary>
        /// The starting time for the processing of files.
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// The list of stream to archiver.
        /// </summary>
        public IEnumerable<ITransferStreamConfig> Streams
        {
            get { return m_listRestores; }
        }

        /// <summary>
        /// Not applicable to a restore.
        /// </summary>
        public bool UseDaysOfWeek { get { return false;} }

        /// <summary>
        /// The number of seconds to keep retrying while connecting to camera (not relevant for XML configuration, just ignore all the errors)
        /// </summary>
        public int WaitTimeOnConnection { get { return 0; } }

        /// <summary>
        /// the unmapped guid of the requesting owner
        /// </summary>
        public Guid RequestingUser { get; private set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RestoreGroupConfig(string friendlyName, Guid groupId, List<TransferStreamConfig> listRestores, List<Restore> filesToRestore)
        {
            // Like the import group, StartTime is the UTC time the object was built.
            StartTime = DateTime.UtcNow;
            Name = friendlyName;
            Id = groupId;
            m_listRestores = listRestores;
            SequenceFilter = new SequenceFilter();
            ArchiveSources = new List<Guid>();
            DaysOfWeek = new HashSet<DayOfWeek>();
            FilesToRestore = filesToRestore;
            Certificate = string.Empty;
        }
        #endregion

        /// <summary>
        /// Get the string representation of the transfer.
        /// </summary>
        public override string ToString()
        {
            var toReturn = new StringBuilder();
            toReturn.AppendFormat("Group Name:        {0}\r\n", Name);
            toReturn.AppendFormat("Id:                {0}\r\n", Id);
            toReturn.AppendFormat("TransferType:      {0}\r\n", ArchiveTransferType);
            toReturn.AppendFormat("StartTime:         {0}\r\n", StartTime);
            return toReturn.ToString();
        }


        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="transferGroup">Update from this transfer group</param>
        public void UpdateFrom(TransferGroup transferGroup)
        {
        }

        /// <summary>
        /// Get the start and end time we're interested in from the transfer group
        /// </summary>
        /// <param name="streamId">The stream id for which we want the time range</param>
        /// <param name="startTime">Where the start time will be returned</param>
        /// <param name="endTime">Where the end time will be returned</param>
        public void GetTimeRange(string streamId, out DateTime startTime, out DateTime endTime)
        {
            // First throws InvalidOperationException if no restore entry has a FilePath equal to
            // the stream id; the comparison here is ordinal and case-sensitive, unlike the import
            // group's.
            var restore = FilesToRestore.First(x => x.FilePath == streamId);
            startTime = restore.StartTime;
            endTime = restore.EndTime;
        }

        /// <summary>
        /// Never called; it only refers to each event.
        /// </summary>
        private void UnusedEvents()
        {
            ConfigUpdated.Raise(this, new TransferGroupConfigUpdatedEventArgs(Id));

            StreamAdded.Raise(this, new StreamEventArgs((TransferStreamConfig)null));
            StreamModified.Raise(this, new StreamEventArgs((TransferStreamConfig)null));
            StreamRemoved.Raise(this, new StreamEventArgs((TransferStreamConfig)null));
        }
    }
}
