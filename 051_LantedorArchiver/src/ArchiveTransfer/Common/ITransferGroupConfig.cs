using System;
using System.Collections.Generic;
using Lantedor.Archiver.Entities;
using Lantedor.StreamManagement.Playback.Data;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Settings for a transfer group's schedule and connection behaviour. They can change at run
    /// time through UpdateFrom, which raises ConfigUpdated, so readers should not cache values.
    /// </summary>
    public interface ITransferGroupConfig
    {
        /// <summary>
        /// Should the source files be deleted upon successful transfer.
        /// </summary>
        bool DeleteFileOnSuccess { get; }

        /// <summary>
        /// End time of the video file to be considered for transfer.
        /// </summary>
        DateTime ProtectionEnd { get; }

        /// <summary>
        /// The starting time of the time window in which the transfer can be started (ISO8601 format)
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// The frequency at which the transfer should be initiated.
        /// </summary>
        TimeSpan Frequency { get; }

        /// <summary>
        /// The duration of the time window in which the transfer can be started (ISO8601 format)
        /// Null means without end;
        /// </summary>
        TimeSpan MaxDuration { get; }

        /// <summary>
        /// If true start transfer as soon as a connection to a remote archive System is done.
        /// Default Is true
        /// </summary>
        bool StartOnConnection { get; }

        /// <summary>
        /// if true only the config days of the week will be transferred.
        /// If false the transfer will start every frequency whatever the day of the week is.
        /// </summary>
        bool UseDaysOfWeek { get; }

        /// <summary>
        /// If true the transfer will be performed only once at StartTime.
        /// If false, once transferred a new transfer will be scheduled for following Frequency.
        /// </summary>
        bool OnlyOnce { get; }

        /// <summary>
        /// True when the transfer is embedded into a Camera or is manually defined, false if issued from a Synchronizer
        /// </summary>
        bool IsPersistent { get; }

        /// <summary>
        ///If the connection is lost then re-acquired, we should wait at least this amount of seconds before starting the transfer.
        ///This allows the network to stabilize before starting the transfer.
        ///This value is only taken into account when StartOnConnection = true.
        ///Default Is 30.
        /// </summary>
        int WaitTimeOnConnection { get; }

        /// <summary>
        /// Maximum number of file to be transferred at the same time.
        /// </summary>
        int SimultaneousDownload { get; }

        /// <summary>
        /// When using Start On Connection, and when the connection is acquired, we will not perform the transfer if it happens at a moment closer to the regular schedule than the time specified here.
        /// Default Is 15 minutes.
        /// </summary>
        int MinutesToIgnore { get; }

        /// <summary>
        /// Returns the archive at which this transfer is targeted to.
        /// </summary>
        TransferGroup.Type ArchiveTransferType { get; }

        Guid Id { get; }

        string Name { get; }

        IEnumerable<ITransferStreamConfig> Streams { get; }

        /// <summary>
        /// Settable, unlike most of this config, so a filter can be applied after the config is
        /// built.
        /// </summary>
        SequenceFilter SequenceFilter { get; set; }

        /// <summary>
        /// In the case of Restore transfers, this value is the Restore Unit GUID index service side.
        /// </summary>
        Guid RoleId { get; }

        /// <summary>
        /// Returns the list of restore sources transfers are targeted to.
        /// In the case of Restore transfers, this value is the Primary Archive guid on restore unit. This list is populated dynamically when a connection with Role is acquired.
        /// If empty it means that the transfer is not backup/restore.
        /// </summary>
        List<Guid> ArchiveSources { get; }

        /// <summary>
        /// The days of the week on which the transfer can be performed.
        /// </summary>
        HashSet<DayOfWeek> DaysOfWeek { get; }

        /// <summary>
        /// User on whose behalf the transfer runs.
        /// </summary>
        Guid RequestingUser { get; }

        string Certificate { get; set; }

        /// <summary>
        /// Occurs when the transfer group config has been updated.
        /// </summary>
        event EventHandler<TransferGroupConfigUpdatedEventArgs> ConfigUpdated;

        event EventHandler<StreamEventArgs> StreamAdded;

        event EventHandler<StreamEventArgs> StreamModified;

        event EventHandler<StreamEventArgs> StreamRemoved;

        /// <summary>
        /// Replaces the values with those of the given entity. Stream add, modify and remove events
        /// report how the stream list changed.
        /// </summary>
        void UpdateFrom(TransferGroup transferGroup);

        /// <summary>
        /// Gives the time window to transfer for one stream through out parameters. The returned
        /// times should be treated as UTC, the same as the transfer context.
        /// </summary>
        void GetTimeRange(string streamId, out DateTime startTime, out DateTime endTime);
    }
}
