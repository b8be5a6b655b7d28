/*
 * Holds one transfer group's schedule, sequence filter, certificate and stream list, and keeps
 * them in step with a TransferGroup through UpdateFrom. UpdateFrom runs under a private lock. It
 * compares each incoming value with the current one and copies only what differs. When streams
 * were added, removed or altered, it rebuilds the stream list and reassigns token renewal
 * strategies. It then raises the per-stream events and ConfigUpdated. Readers get stream snapshots
 * taken under the same lock. The requester, the event subscribers and the per-stream strategies
 * are not serialized, so a deserialized instance has none of them until they are assigned again.
 */
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.GxArchiver;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.StreamManagement.Security;
using Lantedor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.VideoSurveillance.Common.Security;
using Lantedor.Net.Streaming;
using System.Security.Cryptography.X509Certificates;
using Lantedor.VideoSurveillance.Common.Crypto;
using System.Text;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    [Serializable]
    public class TransferGroupConfig : ITransferGroupConfig
    {
        /// <summary>
        /// Not serialized, so it is null after deserialization until Requester is set. Duplicate
        /// and Federation strategies capture whatever value it holds when UpdateRenewalStrategies
        /// runs.
        /// </summary>
        [NonSerialized]
        private SecurityTokenRequester m_requester;
        /// <summary>
        /// Guards m_streams and the whole UpdateFrom pass. The lock is re-entrant on the same
        /// thread, so UpdateFrom can read Streams and call UpdateRenewalStrategies while holding
        /// it.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Gets a credential resolver.
        /// </summary>
        public SecurityTokenRequester Requester
        {
            get { return m_requester; }
            set { m_requester = value; }
        }

        /// <summary>
        /// Nothing in this class reads or writes it. UpdateFrom leaves it untouched.
        /// </summary>
        public DateTime ProtectionEnd { get; set; }

        public bool DeleteFileOnSuccess
        {
            // Constant false whatever the group settings are.
            get { return false; }
        }

        public bool StartOnConnection { get; private set; }

        public bool UseDaysOfWeek { get; private set; }

        public bool OnlyOnce { get; private set; }

        public int WaitTimeOnConnection { get; private set; }

        public int SimultaneousDownload { get; private set; }

        public int MinutesToIgnore { get; private set; }

        public TransferGroup.Type ArchiveTransferType { get; private set; }

        /// <summary>
        /// Zero means the schedule is disabled. ToString labels any value under one whole minute as
        /// a one-shot transfer.
        /// </summary>
        public TimeSpan Frequency { get; private set; }

        public HashSet<DayOfWeek> DaysOfWeek { get; private set; }
        
        public Guid Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// TimeSpan.MaxValue stands for "no limit", both here and in ToString.
        /// </summary>
        public TimeSpan MaxDuration { get; private set; }

        public DateTime StartTime { get; private set; }

        /// <summary>
        /// The Video Sequence filter
        /// </summary>
        public SequenceFilter SequenceFilter { get; set; }
        public Guid RoleId { get; set; }

        public List<Guid> ArchiveSources { get; private set; }

        public IEnumerable<ITransferStreamConfig> Streams
        {
            get
            {
                lock (m_lock)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while
                    // UpdateFrom clears and refills m_streams.
                    return m_streams.ToList();
                }
            }
        }

        public bool IsPersistent { get; set; }
        public Guid RequestingUser { get; set; }
        
        /// <summary>
        /// Only UpdateFrom changes this list, and it does so by clearing and refilling it as a
        /// whole.
        /// </summary>
        private readonly List<TransferStreamConfig> m_streams;
        public string Certificate { get; set; }

        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamAdded;

        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamModified;

        [field: NonSerialized]
        public event EventHandler<StreamEventArgs> StreamRemoved;

        [field: NonSerialized]
        public event EventHandler<TransferGroupConfigUpdatedEventArgs> ConfigUpdated;

        /// <summary>
        /// Schedule, filter flags and transfer type keep their defaults until the first UpdateFrom.
        /// MaxValue means no duration limit, and one simultaneous download is the starting value.
        /// </summary>
        public TransferGroupConfig(Guid transferGroupId, string name, SecurityTokenRequester requester)
        {
            m_streams = new List<TransferStreamConfig>();
            Id = transferGroupId;
            Name = name;
            MaxDuration = TimeSpan.MaxValue;
            SequenceFilter = new SequenceFilter();
            ArchiveSources = new List<Guid>();
            DaysOfWeek = new HashSet<DayOfWeek>();
            SimultaneousDownload = 1;
            Certificate = string.Empty;
            m_requester = requester;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("Group Name:            {0}\r\n", Name);
            sb.AppendFormat("Id:                    {0}\r\n", Id);
            sb.AppendFormat("Role Id:               {0}\r\n", RoleId);
            sb.AppendFormat("Agent Id:              {0}\r\n", GlobalArchiveTransferContext.AgentId);
            sb.AppendFormat("TransferType:          {0}\r\n", ArchiveTransferType);
            sb.AppendFormat("StartTime:             {0}\r\n", StartTime.ToLocalTime());
            // Fractional minutes are printed as they are. For example, a 30-second frequency
            // prints 0.5 and, because it truncates to 0, also gets the one-shot label.
            sb.AppendFormat("Frequency (min):       {0}{1}\r\n", Frequency.TotalMinutes, (int)Frequency.TotalMinutes == 0 ? " (One-shot transfer)" : "");
            if (UseDaysOfWeek)
            {
                sb.AppendFormat("DaysOfWeek:            {0}\r\n", DaysOfWeek.Count != 0 ? DaysOfWeek.StringJoin(",") : "NONE!");
            }
            // Uses the invariant culture so the minutes print with a dot decimal separator
            // whatever the thread culture is.
            sb.AppendFormat("MaxDuration (min):     {0}\r\n", MaxDuration.CompareTo(TimeSpan.MaxValue) == 0 ? "Not set" : MaxDuration.TotalMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.AppendFormat("SimultaneousDownload:  {0}\r\n", SimultaneousDownload);

            sb.AppendFormat("Start on Conn:         {0}\r\n", StartOnConnection);
            if (StartOnConnection)
            {
                sb.AppendFormat("Wait on Conn (sec):{0}\r\n", WaitTimeOnConnection);
            }
            if (MinutesToIgnore != 0)
            {
                // Converts the stored minutes to hours with two decimals. For example, 90 prints
                // 1.50.
                sb.AppendFormat("HoursToIgnore:         {0:F2}\r\n", MinutesToIgnore / 60D);
            }

            if (SequenceFilter != null && SequenceFilter.SequenceFilterFlags != SequenceFilterFlags.Everything)
            {
                sb.AppendFormat("Sequence Filter:   {0}\r\n", SequenceFilter);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Copies the group's settings in a fixed order, because later steps read values that
        /// earlier steps set. Frequency feeds StartOnConnection, and the transfer type feeds the
        /// certificate choice and the TransferIds. Change flags decide whether strategies are
        /// rebuilt and whether ConfigUpdated fires. Events are raised while the lock is still held,
        /// so handlers run inside it.
        /// </summary>
        public void UpdateFrom(TransferGroup transferGroup)
        {
            lock (m_lock)
            {
                bool configChanged = false;
                bool renewalInputsChanged = false;
                
                // Update the start time
                DateTime newStartTime = transferGroup.Config.Schedule.StartTime;

                // Update the name
                Name = !string.IsNullOrEmpty(transferGroup.Name) ? transferGroup.Name : "Unknown";

                // StartTime is replaced by the incoming value whenever the two differ.
                if (StartTime != newStartTime)
                {
                    StartTime = newStartTime;
                    configChanged = true;
                }

                // Update the max duration
                TimeSpan newMaxDuration = TimeSpan.FromMinutes(transferGroup.Config.Schedule.Duration);
                // Skips the case where the incoming duration is 0 and no limit is already set. A
                // duration that truncates to 0 minutes maps to MaxValue. For example, 90 sets 90
                // minutes, and a later 0 restores "no limit".
                if ((transferGroup.Config.Schedule.Duration != 0 || MaxDuration != TimeSpan.MaxValue) && MaxDuration != newMaxDuration)
                {
                    MaxDuration = (int)newMaxDuration.TotalMinutes == 0 ? TimeSpan.MaxValue : newMaxDuration;
                    configChanged = true;
                }

                // Update the wait time on connection
                if (WaitTimeOnConnection != transferGroup.Config.Schedule.OnConnectionWaitTime)
                {
                    WaitTimeOnConnection = transferGroup.Config.Schedule.OnConnectionWaitTime;
                    configChanged = true;
                }

                // Update the frequency
                var newFrequency = transferGroup.Config.Schedule.Enabled ? TimeSpan.FromMinutes(transferGroup.Config.Schedule.Frequency) : TimeSpan.Zero;
                if (Frequency != newFrequency)
                {
                    Frequency = newFrequency;
                    configChanged = true;
                }

                // Update the StartOnConnection flag
                bool newStartOnConnection = Frequency >= TimeSpan.FromMinutes(1) && transferGroup.Config.Schedule.OnConnection;
                if (StartOnConnection != newStartOnConnection)
                {
                    StartOnConnection = newStartOnConnection;
                    configChanged = true;
                }

                // Update the UseDaysOfWeek flag
                if (transferGroup.Config.Schedule.UseDaysOfWeek != UseDaysOfWeek)
                {
                    UseDaysOfWeek = transferGroup.Config.Schedule.UseDaysOfWeek;
                    configChanged = true;
                }

                // Update the days of week
                if (UseDaysOfWeek && !transferGroup.Config.Schedule.m_selectedDays.SetEquals(DaysOfWeek))
                {
                    DaysOfWeek = transferGroup.Config.Schedule.m_selectedDays;
                    configChanged = true;
                }

                // Update the OnlyOnce flag
                if (transferGroup.Config.Schedule.OnlyOnce != OnlyOnce)
                {
                    OnlyOnce = transferGroup.Config.Schedule.OnlyOnce;
                    configChanged = true;
                }

                // Update the number of simultaneous download
                int newSimultaneousDownload = transferGroup.Config.SimultaneousDownload;
                if (SimultaneousDownload != newSimultaneousDownload)
                {
                    SimultaneousDownload = newSimultaneousDownload;
                    configChanged = true;
                }

                int newMinutesToIgnore = transferGroup.Config.MinutesToIgnore;
                if (MinutesToIgnore != newMinutesToIgnore)
                {
                    MinutesToIgnore = newMinutesToIgnore;
                    configChanged = true;
                }

                // Update the archive transfer type
                TransferGroup.Type newArchiveTransferType = transferGroup.TransferType;
                if (ArchiveTransferType != newArchiveTransferType)
                {
                    ArchiveTransferType = newArchiveTransferType;
                    configChanged = true;
                    // The transfer type and the certificate are the inputs of
                    // UpdateRenewalStrategies. A change in either forces the strategies to be
                    // rebuilt even when the stream list is unchanged.
                    renewalInputsChanged = true;
                }

                string certificate = string.Empty;
                // Local groups use the certificate stored under this agent's id. Every other type
                // takes the first stored certificate, or the empty string when there is none.
                if (newArchiveTransferType == TransferGroup.Type.Local) //LocalOnly
                {
                    transferGroup.Certificates.TryGetValue(GlobalArchiveTransferContext.AgentId, out certificate);
                }
                else
                {
                    certificate = transferGroup.Certificates.Values.FirstOrDefault() ?? string.Empty;
                }
                if (Certificate != certificate)
                {
                    Certificate = certificate;
                    configChanged = true;
                    renewalInputsChanged = true;
                }

                // Update the archive sources
                if (!Utilities.Equals(ArchiveSources.OrderBy(x => x).ToArray(), transferGroup.ArchiveSources.OrderBy(x => x).ToArray(), null))
                {
                    ArchiveSources.Clear();
                    ArchiveSources.AddRange(transferGroup.ArchiveSources);
                    configChanged = true;
                }

                // When Everything is set, the mask stays 0. Otherwise each criterion adds its
                // flag; for example, Alarms plus Bookmarks gives Alarm | Bookmarks.
                SequenceFilterFlags newMaskFlags = 0;
                if (!transferGroup.Config.Criterias.Everything)
                {
                    newMaskFlags |= transferGroup.Config.Criterias.Alarms ? SequenceFilterFlags.Alarm : 0;
                    newMaskFlags |= transferGroup.Config.Criterias.InputTriggers ? SequenceFilterFlags.InputTrigger : 0;
                    newMaskFlags |= transferGroup.Config.Criterias.VideoAnalyticsEvents ? SequenceFilterFlags.VideoAnalytics : 0;
                    newMaskFlags |= transferGroup.Config.Criterias.MotionEvents ? SequenceFilterFlags.MotionEvents : 0;
                    newMaskFlags |= transferGroup.Config.Criterias.Bookmarks ? SequenceFilterFlags.Bookmarks : 0;
                    newMaskFlags |= transferGroup.Config.Criterias.ProtectedVideos ? SequenceFilterFlags.ProtectedVideos : 0;
                }

                // Update the video sequence filter infos
                if (SequenceFilter.SequenceFilterFlags != newMaskFlags)
                {
                    SequenceFilter.SequenceFilterFlags = newMaskFlags;
                    configChanged = true;
                }

                // "Last X minutes" mode stores the period and sets the start to DateTime.MaxValue.
                // Interval mode stores the start and the whole minutes between start and stop; for
                // example, 10:00 to 11:30 gives 90. An empty or reversed interval sets the minutes
                // to 0 and is always counted as a change.
                if (transferGroup.Config.Criterias.AdditionalTimeRange != null && transferGroup.Config.Criterias.AdditionalTimeRange.IsEnable)
                {
                    if (transferGroup.Config.Criterias.AdditionalTimeRange.LastPeriodInMinute > 0)
                    {
                        if (SequenceFilter.AdditionnalRangeInMinutes != transferGroup.Config.Criterias.AdditionalTimeRange.LastPeriodInMinute || !SequenceFilter.AdditionnaRangeIsLastXMinutes)
                        {
                            SequenceFilter.AdditionnalRangeInMinutes = transferGroup.Config.Criterias.AdditionalTimeRange.LastPeriodInMinute;
                            SequenceFilter.AdditionnalRangeStartTime = DateTime.MaxValue;
                            SequenceFilter.AdditionnaRangeIsLastXMinutes = true;
                            configChanged = true;
                        }
                    }
                    else
                    {
                        TimeSpan timeInReportSpan = transferGroup.Config.Criterias.AdditionalTimeRange.IntervalStop - transferGroup.Config.Criterias.AdditionalTimeRange.IntervalStart;
                        int minutesteNbreInRange = (int) timeInReportSpan.TotalMinutes;
                        if (minutesteNbreInRange > 0)
                        {
                            if (SequenceFilter.AdditionnalRangeInMinutes != minutesteNbreInRange || SequenceFilter.AdditionnalRangeStartTime != transferGroup.Config.Criterias.AdditionalTimeRange.IntervalStart)
                            {
                                SequenceFilter.AdditionnalRangeStartTime = transferGroup.Config.Criterias.AdditionalTimeRange.IntervalStart;
                                SequenceFilter.AdditionnalRangeInMinutes = minutesteNbreInRange;
                                SequenceFilter.AdditionnaRangeIsLastXMinutes = false;
                                configChanged = true;
                            }
                        }
                        else
                        {
                            SequenceFilter.AdditionnalRangeInMinutes = 0;
                            configChanged = true;
                        }
                    }
                }
                else if (SequenceFilter.UseAdditionnalRange)
                {
                    SequenceFilter.AdditionnalRangeInMinutes = 0;
                    configChanged = true;
                }
                // The count check plus a one-way Except catches added, removed or replaced ranges.
                // Any difference replaces the whole list.
                if (SequenceFilter.AbsoluteRanges.Count != transferGroup.Config.Criterias.AbsoluteRanges.Count || SequenceFilter.AbsoluteRanges.Except(transferGroup.Config.Criterias.AbsoluteRanges).Any())
                {
                    SequenceFilter.AbsoluteRanges.Clear();
                    SequenceFilter.AbsoluteRanges.AddRange(transferGroup.Config.Criterias.AbsoluteRanges);
                    configChanged = true;
                }
                if (SequenceFilter.RecordBeforeEventTime != transferGroup.Config.Criterias.OffloadBefore)
                {
                    SequenceFilter.RecordBeforeEventTime = transferGroup.Config.Criterias.OffloadBefore;
                    configChanged = true;
                }
                if (SequenceFilter.RecordAfterEventTime != transferGroup.Config.Criterias.OffloadAfter)
                {
                    SequenceFilter.RecordAfterEventTime = transferGroup.Config.Criterias.OffloadAfter;
                    configChanged = true;
                }

                // Update the cameras in the transfer group
                var updatedStreams = Streams.Where(x =>
                {
                    TransferGroup.Stream transferStream = transferGroup.Streams.FirstOrDefault(s => s.CollectionId == x.CollectionId);
                    return transferStream != null && (transferStream.Uri != x.StreamId ||
                            AreDifferent(transferStream.Owners, x.Owners) ||
                            !x.Timezone.Equals(transferStream.Timezone) ||
                            x.IsFederated != transferStream.IsFederated ||
                            x.FederatedUserSecurityLevel != transferStream.FederatedUserLevel ||
                            x.RetentionPeriod != transferStream.RetentionPeriod ||
                            x.CameraId != transferStream.CameraId);
                }).Select(y => y.CollectionId).ToList();

                var addedStreams = transferGroup.Streams.Select(x => x.CollectionId).Except(Streams.Select(x => x.CollectionId)).ToList();
                var removedStreams = Streams.Select(x => x.CollectionId).Except(transferGroup.Streams.Select(x => x.CollectionId)).ToList();

                // Any difference rebuilds every stream object from the incoming group. Unchanged
                // streams therefore get new instances with a null Strategy, which is why
                // UpdateRenewalStrategies must follow.
                if (addedStreams.Any() || removedStreams.Any() || updatedStreams.Any())
                {
                    configChanged = true;
                    m_streams.Clear();

                    foreach (TransferGroup.Stream stream in transferGroup.Streams)
                    {
                        var uri = FusionStreamUriBuilder.Create(stream.Uri).Build();
                        m_streams.Add(new TransferStreamConfig
                        {
                            StreamId = stream.Uri,
                            TransferId = newArchiveTransferType == TransferGroup.Type.Mounting ? Guid.NewGuid() : uri.Path.CollectionId,
                            CollectionId = stream.CollectionId,
                            CameraId = stream.CameraId,
                            CameraName = stream.CameraName,
                            Timezone = stream.Timezone,
                            Owners = stream.Owners,
                            IsFederated = stream.IsFederated,
                            FederatedUserSecurityLevel = stream.FederatedUserLevel,
                            RetentionPeriod = stream.RetentionPeriod
                        });
                    }

                    UpdateRenewalStrategies();
                }
                else if (renewalInputsChanged)
                {
                    UpdateRenewalStrategies();
                }

                // These events are raised after the rebuild, so First finds the new object.
                // Removed streams are reported by id only, because their objects are gone.
                foreach (Guid camera in updatedStreams)
                {
                    StreamModified.Raise(this, new StreamEventArgs(m_streams.First(x => x.CollectionId == camera)));
                }

                foreach (Guid camera in addedStreams)
                {
                    StreamAdded.Raise(this, new StreamEventArgs(m_streams.First(x => x.CollectionId == camera)));
                }

                foreach (Guid camera in removedStreams)
                {
                    StreamRemoved.Raise(this, new StreamEventArgs(camera));
                }

                // Config updated
                if (configChanged)
                {
                    ConfigUpdated.Raise(this, new TransferGroupConfigUpdatedEventArgs(Id));
                }

                // These three are copied without change detection and only after ConfigUpdated has
                // fired. Handlers of that event still see the previous values.
                RequestingUser = transferGroup.RequestingUser;
                RoleId = transferGroup.RoleId;
                IsPersistent = transferGroup.IsPersistent;
            }
        }

        /// <summary>
        /// Ignores streamId and always reports the full DateTime range.
        /// </summary>
        public void GetTimeRange(string streamId, out DateTime startTime, out DateTime endTime)
        {
            startTime = DateTime.MinValue;
            endTime = DateTime.MaxValue;
        }

        /// <summary>
        /// Assigns each stream a strategy by transfer type. Duplicate and Federation get a role
        /// strategy keyed by camera id. Local gets a certificate strategy, but only when a
        /// certificate is set. Other types, and Local without a certificate, keep whatever Strategy
        /// the stream already has.
        /// </summary>
        public void UpdateRenewalStrategies()
        {
            lock (m_lock)
            {
                foreach (TransferStreamConfig stream in m_streams)
                {
                    var fusionUri = FusionStreamUriBuilder.Create(stream.StreamId).Build();
                    switch (ArchiveTransferType)
                    {
                        case TransferGroup.Type.Duplicate:
                        case TransferGroup.Type.Federation:
                            stream.Strategy = new RoleRenewalStrategy(stream.CameraId, m_requester);
                            break;
                        case TransferGroup.Type.Local:
                            if (!string.IsNullOrEmpty(Certificate))
                            {
                                // Certificate must hold base64 DER bytes, or
                                // Convert.FromBase64String throws and the loop stops part-way.
                                X509Certificate2 certificate = new X509Certificate2(Convert.FromBase64String(Certificate));
                                // A public-only certificate is swapped for a certificate from the
                                // local store with the same thumbprint, when one is found. If none
                                // is found, the public one is used as it is.
                                if (!certificate.HasPrivateKey)
                                {
                                    ICertificate myCertificate = new CertificateSource(SecureMemoryAllocator.None).GetCertificateMatchingThumbprint(certificate.Thumbprint);
                                    if (myCertificate != null)
                                        certificate = myCertificate.RealCertificate;
                                }
                                stream.Strategy = new LocalRenewalStrategy(fusionUri.Path.CollectionId, GlobalArchiveTransferContext.AgentId, certificate);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Compares owner sets by OwnerId in both directions after a length check. For example,
        /// [A,A] against [A,B]: the lengths match and A minus {A,B} is empty, but {A,B} minus A
        /// yields B, so they differ.
        /// </summary>
        private static bool AreDifferent(TransferGroup.StreamOwner[] owners, TransferGroup.StreamOwner[] otherOwners)
        {
            if (owners.Length != otherOwners.Length)
                return true;
            if (owners.Select(x => x.OwnerId).Except(otherOwners.Select(y => y.OwnerId)).Any())
                return true;
            return otherOwners.Select(x => x.OwnerId).Except(owners.Select(y => y.OwnerId)).Any();
        }
    }
}
